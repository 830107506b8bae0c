namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;

    /// <summary>
    /// Moves the plate out of the instrument.
    /// </summary>
    public class ExecutablePlateOutStep : ExecutableVarioskanFlashStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutablePlateOutStep" /> class.
        /// </summary>
        /// <param name="domainStep">IProtocolStep.</param>
        /// <param name="singleCmdMaxLength">The maximum number of characters of a single command.</param>
        /// <param name="defaultTimer">Timer that times the step.</param>
        public ExecutablePlateOutStep(IProtocolStep domainStep, uint singleCmdMaxLength, uint defaultTimer)
            : base(domainStep, singleCmdMaxLength, defaultTimer)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            InstrumentCmdParser.ParseCmdPlateOut(out var commandType, out var commandString);
            return new List<ICommandInformation> { Command(commandType, commandString) };
        }
    }
}
