namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;

    /// <summary>
    /// Starts or stops shaking the plate while the protocol goes on.
    /// </summary>
    public class ExecutableBackgroudShakeStep : ExecutableVarioskanFlashStepBase
    {
        private readonly bool _onOff;
        private readonly uint _numberOfWells;
        private readonly PlateTemplateType _plateType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableBackgroudShakeStep" /> class.
        /// </summary>
        /// <param name="domainStep">The shake step.</param>
        /// <param name="onOff">Start (true) or stop shaking.</param>
        /// <param name="singleCmdMaxLength">The maximum number of characters of a single command.</param>
        /// <param name="defaultTimer">Timer that times the step.</param>
        /// <param name="numberOfWells">Number of wells of the plate.</param>
        /// <param name="plateType">Plate template type.</param>
        public ExecutableBackgroudShakeStep(IProtocolStep domainStep, bool onOff, uint singleCmdMaxLength, uint defaultTimer, uint numberOfWells, PlateTemplateType plateType)
            : base(domainStep, singleCmdMaxLength, defaultTimer)
        {
            _onOff = onOff;
            _numberOfWells = numberOfWells;
            _plateType = plateType;
        }

        /// <summary>
        /// Gets the shaking time of a cycle.
        /// </summary>
        protected uint OnTime => this.ShakeStep.OnTime;

        /// <summary>
        /// Gets the pause of a cycle.
        /// </summary>
        protected uint OffTime => this.ShakeStep.OffTime;

        /// <summary>
        /// Gets the speed in revolutions per minute.
        /// </summary>
        protected uint FrequencyRPM => this.ShakeStep.FrequencyRPM;

        /// <summary>
        /// Gets the shake mode.
        /// </summary>
        protected uint Mode => this.ShakeStep.Mode;

        /// <summary>
        /// Gets the shake step.
        /// </summary>
        protected ShakeStep ShakeStep => (ShakeStep)this.DomainStep;

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            CommandType commandType;
            string commandString;
            if (!_onOff)
            {
                this.ParseCmdStopShake(out commandType, out commandString);
                return new List<ICommandInformation> { Command(commandType, commandString) };
            }
            InstrumentCmdParser.ParseCmdDefinePlate(_plateType, _numberOfWells, out commandType, out commandString);
            var commands = new List<ICommandInformation> { Command(commandType, commandString) };
            this.ParseCmdShake(this.ShakeStep.Amplitude, out commandType, out commandString);
            commands.Add(Command(commandType, commandString));
            return commands;
        }

        /// <summary>
        /// Formats the stop shake command.
        /// </summary>
        protected virtual void ParseCmdStopShake(out CommandType commandType, out string commandString)
        {
            InstrumentCmdParser.ParseCmdStopShake(out commandType, out commandString);
        }

        /// <summary>
        /// Formats the shake command, with the frequency in revolutions per second.
        /// </summary>
        protected virtual void ParseCmdShake(int? amplitude, out CommandType commandType, out string commandString)
        {
            InstrumentCmdParser.ParseCmdShake(0, this.OnTime, this.OffTime, (ushort)amplitude.Value, (ushort)Platform.Common.CommonHelpers.RPMToHz(this.FrequencyRPM), this.Mode, out commandType, out commandString);
        }
    }
}
