namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;

    /// <summary>
    /// Dispense into every well of the plate without measuring.
    /// </summary>
    public class ExecutableDispenseStep : ExecutablePlateMeasurementStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableDispenseStep" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters of the dispense, the dispense step among its dispense steps</param>
        public ExecutableDispenseStep(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            var commands = new List<ICommandInformation>();
            this.HandleSettleDelay(commands, Phase.Before);
            commands.Add(this.CreateDefinePlateCmd());
            commands.AddRange(this.CreateSelectMeasurePointsCmd());
            commands.Add(this.CreateSetAutoPrimeCmd());
            commands.AddRange(this.CreateSetDispenserParametersCmd());
            InstrumentCmdParser.ParseCmdDispense(out var commandType, out var commandString);
            commands.Add(Command(commandType, commandString));
            this.HandleSettleDelay(commands, Phase.After);
            return commands;
        }
    }
}
