namespace Brimerel.MIP.Platform.Domain
{
    using System;

    /// <summary>
    /// A protocol step with a new id; the base of the domain steps.
    /// </summary>
    public class ProtocolStep : IProtocolStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProtocolStep" /> class.
        /// </summary>
        /// <param name="type">Kind of the step.</param>
        public ProtocolStep(StepType type)
        {
            this.Type = type;
        }

        /// <inheritdoc />
        public Guid Id { get; } = Guid.NewGuid();

        /// <inheritdoc />
        public StepType Type { get; }
    }
}
