namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;

    /// <summary>
    /// Shows the step's message on the instrument and waits for the user to go on.
    /// </summary>
    public class ExecutableUserInteractionStep : ExecutableVarioskanFlashStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableUserInteractionStep" /> class.
        /// </summary>
        /// <param name="domainStep">The user interaction step.</param>
        public ExecutableUserInteractionStep(IProtocolStep domainStep)
            : base(domainStep, 0, 0)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            InstrumentCmdParser.ParseCmdUserInteraction(((UserInteractionStep)this.DomainStep).Message, out var commandType, out var commandString);
            return new List<ICommandInformation> { Command(commandType, commandString) };
        }
    }
}
