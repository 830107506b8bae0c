namespace Brimerel.MIP.Platform.Domain
{
    using System;

    /// <summary>
    /// A step of a protocol.
    /// </summary>
    public interface IProtocolStep
    {
        /// <summary>
        /// Gets the id of the step.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets the kind of the step.
        /// </summary>
        StepType Type { get; }
    }
}
