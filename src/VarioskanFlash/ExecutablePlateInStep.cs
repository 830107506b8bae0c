namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;

    /// <summary>
    /// Moves the plate into the instrument.
    /// </summary>
    public class ExecutablePlateInStep : ExecutableVarioskanFlashStepBase
    {
        private readonly bool _checkErrors;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutablePlateInStep" /> class.
        /// </summary>
        /// <param name="domainStep">IProtocolStep.</param>
        /// <param name="singleCmdMaxLength">The maximum number of characters of a single command.</param>
        /// <param name="defaultTimer">Timer that times the step.</param>
        /// <param name="checkErrors">Whether the instrument's errors are checked after the plate has moved in.</param>
        public ExecutablePlateInStep(IProtocolStep domainStep, uint singleCmdMaxLength, uint defaultTimer, bool checkErrors)
            : base(domainStep, singleCmdMaxLength, defaultTimer)
        {
            _checkErrors = checkErrors;
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            InstrumentCmdParser.ParseCmdPlateIn(out var commandType, out var commandString);
            var commands = new List<ICommandInformation> { Command(commandType, commandString) };
            if (_checkErrors)
            {
                InstrumentCmdParser.ParseCmdCheckErrors(out commandType, out commandString);
                commands.Add(Command(commandType, commandString));
            }
            return commands;
        }
    }
}
