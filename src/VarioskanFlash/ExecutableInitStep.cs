namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System;
    using System.Collections.Generic;
    using MIP.Platform.Domain;

    /// <summary>
    /// Prepares the instrument at the start of a protocol.
    /// </summary>
    public class ExecutableInitStep : ExecutableVarioskanFlashStepBase
    {
        private readonly uint _plateAcceleration;
        private readonly TimeSpan _settleDelay;
        private readonly bool _useOpticalResponseCorrection;
        private readonly bool _isIncubatorInstalled;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableInitStep" /> class.
        /// </summary>
        /// <param name="domainStep">IProtocolStep; null when there is none.</param>
        /// <param name="singleCmdMaxLength">The maximum number of characters of a single command.</param>
        /// <param name="defaultTimer">Timer that times the step.</param>
        /// <param name="plateAcceleration">Plate acceleration value</param>
        /// <param name="settleDelay">Time the plate settles after the preparation</param>
        /// <param name="useOpticalResponseCorrection">Optical response correction state</param>
        /// <param name="isIncubatorInstalled">Incubator state</param>
        public ExecutableInitStep(IProtocolStep domainStep, uint singleCmdMaxLength, uint defaultTimer, uint plateAcceleration, TimeSpan settleDelay, bool useOpticalResponseCorrection, bool isIncubatorInstalled)
            : base(domainStep, singleCmdMaxLength, defaultTimer)
        {
            _plateAcceleration = plateAcceleration;
            _settleDelay = settleDelay;
            _useOpticalResponseCorrection = useOpticalResponseCorrection;
            _isIncubatorInstalled = isIncubatorInstalled;
        }

        /// <summary>
        /// Creates the commands: acknowledge errors, plate move parameters with the acceleration (shake type 0:
        /// no shaking), optical response correction, status reporting when an incubator reports temperatures, settle delay.
        /// </summary>
        /// <returns>The commands, as a list.</returns>
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            InstrumentCmdParser.ParseCmdErrorAcknowledge(out var commandType, out var commandString);
            var commands = new List<ICommandInformation> { Command(commandType, commandString) };
            InstrumentCmdParser.SetPlateMoveParameters(0, _plateAcceleration, 0, out commandType, out commandString);
            commands.Add(Command(commandType, commandString));
            InstrumentCmdParser.SetOpticalResponseCorrection(_useOpticalResponseCorrection, out commandType, out commandString);
            commands.Add(Command(commandType, commandString));
            if (_isIncubatorInstalled)
            {
                InstrumentCmdParser.ParseCmdSetStatusReporting(true, out commandType, out commandString);
                commands.Add(Command(commandType, commandString));
            }
            if (_settleDelay > TimeSpan.Zero)
            {
                InstrumentCmdParser.ParseCmdSettleDelay(_settleDelay, out commandType, out commandString);
                commands.Add(Command(commandType, commandString));
            }
            return commands;
        }
    }
}
