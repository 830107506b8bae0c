namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;

    /// <summary>
    /// Ends a protocol on the instrument.
    /// </summary>
    public class ExecutableFinalizeStep : ExecutableVarioskanFlashStepBase
    {
        private readonly bool _isIncubatorInstalled;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableFinalizeStep" /> class.
        /// </summary>
        /// <param name="domainStep">IProtocolStep; null when there is none.</param>
        /// <param name="singleCmdMaxLength">The maximum number of characters of a single command.</param>
        /// <param name="defaultTimer">Timer that times the step.</param>
        /// <param name="isIncubatorInstalled">Incubator state: an incubated plate stays in</param>
        public ExecutableFinalizeStep(IProtocolStep domainStep, uint singleCmdMaxLength, uint defaultTimer, bool isIncubatorInstalled)
            : base(domainStep, singleCmdMaxLength, defaultTimer)
        {
            _isIncubatorInstalled = isIncubatorInstalled;
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            var commands = this.CreateBaseCommands();
            commands.Add(this.CreateCheckErrorsCmd());
            return commands;
        }

        /// <summary>
        /// Creates the commands that end the protocol: stop shaking, and plate out unless an incubator keeps the plate.
        /// </summary>
        /// <returns>The commands.</returns>
        protected List<ICommandInformation> CreateBaseCommands()
        {
            InstrumentCmdParser.ParseCmdStopShake(out var commandType, out var commandString);
            var commands = new List<ICommandInformation> { Command(commandType, commandString) };
            if (!_isIncubatorInstalled)
            {
                InstrumentCmdParser.ParseCmdPlateOut(out commandType, out commandString);
                commands.Add(Command(commandType, commandString));
            }
            return commands;
        }

        /// <summary>
        /// Creates the check errors command.
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateCheckErrorsCmd()
        {
            InstrumentCmdParser.ParseCmdCheckErrors(out var commandType, out var commandString);
            return Command(commandType, commandString);
        }
    }
}
