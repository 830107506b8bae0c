namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using System.Linq;
    using MIP.Platform.Domain;

    /// <summary>
    /// Shakes the plate for the step's duration: starts shaking, waits, stops.
    /// </summary>
    public class ExecutableShakeStep : ExecutableBackgroudShakeStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableShakeStep" /> class.
        /// </summary>
        /// <param name="domainStep">The shake step.</param>
        /// <param name="singleCmdMaxLength">The maximum number of characters of a single command.</param>
        /// <param name="defaultTimer">Timer that times the step.</param>
        /// <param name="numberOfWells">Number of wells of the plate.</param>
        /// <param name="plateType">Plate template type.</param>
        public ExecutableShakeStep(IProtocolStep domainStep, uint singleCmdMaxLength, uint defaultTimer, uint numberOfWells, PlateTemplateType plateType)
            : base(domainStep, true, singleCmdMaxLength, defaultTimer, numberOfWells, plateType)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            var commands = base.CreateCommands().ToList();
            InstrumentCmdParser.ParseCmdSettleDelay(this.ShakeStep.Duration, out var commandType, out var commandString);
            commands.Add(Command(commandType, commandString));
            this.ParseCmdStopShake(out commandType, out commandString);
            commands.Add(Command(commandType, commandString));
            return commands;
        }
    }
}
