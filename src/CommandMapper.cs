/*
 * Builds the queues of command objects that drive an Alpha reader, and reads its replies, by
 * extending the VarioskanFlash mapper; anything not handled here goes to that base class. Each
 * builder formats command strings through InstrumentCmdParser and wraps each string in an
 * InstrumentCommand whose action sends it later. It returns the queue for the caller to run in
 * order. Multi-step sequences such as the handshake and LAT module calibration continue from a
 * command's Executed event by pushing the next queue onto NextCommands, so each later step is
 * built only after the earlier replies have arrived. Replies pass through ParseResponse,
 * PreProcessResponse and HandleReplyData, which write parsed values into the shared
 * AlphaInstrument state and its ReportGenerator. Several builders clear that state just before
 * they queue the request that refills it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.Alpha.Domain;
using alphaInstDomain = Brimerel.MIP.Reader.Alpha.Domain;
using varioInstrument = Brimerel.MIP.Reader.VarioskanFlash.Instrument;


namespace Brimerel.MIP.Reader.Alpha.Instrument
{
    /// <summary>
    /// The InstrumentCommandMapper.
    /// </summary>
    public class CommandMapper : varioInstrument.CommandMapper
    {
        /// <summary>
        /// Initializes a new instance of the CommandMapper class.
        /// </summary>
        /// <param name="instrument"></param>
        public CommandMapper(IInstrument instrument)
            : base(instrument) { }

        /// <summary>
        /// Retrieves the specific instrument object.
        /// </summary>
        protected Instrument AlphaInstrument
        {
            // Uses an as cast, so this yields null when the wrapped instrument is not the Alpha
            // Instrument type. Every Alpha-specific access in this class reads state through it
            // and expects it to be that type.
            get { return Instrument as Instrument; }
        }

        #region CreateCommand

        /// <inheritdoc />
        public override Queue<IInstrumentCommand> GetPlateMoveToDefault()
        {
            // Returns a one-command queue. The move uses the same no-shaking plate movement
            // parameters that the handshake and the goodbye sequence send.
            Queue<IInstrumentCommand> commands = new Queue<IInstrumentCommand>();
            InstrumentCommand command = CreatePlateMovementToDefaultCommand();
            commands.Enqueue(command);
            return commands;
        }

        /// <summary>
        /// Builds the plate movement command shared by GetPlateMoveToDefault. The string is
        /// formatted once, when the command is created, not when it is sent.
        /// </summary>
        private InstrumentCommand CreatePlateMovementToDefaultCommand()
        {
            // The out call below assigns this before the lambda can run, so the captured value is
            // always the formatted command string.
            string cmdStringPlateMovement = null;
            CommandType commandTypePlateMovement;
            // The parser returns both the command type and the text to send. The type is stored in
            // CommandInformation, and the text is captured by the send action.
            InstrumentCmdParser.SetPlateMoveParameters((uint)ShakeTypes.SHAKE_TYPE_NO_SHAKING, 100, 0, out commandTypePlateMovement, out cmdStringPlateMovement);
            var instrCommandInfo = new CommandInformation() { CommandType = commandTypePlateMovement };
            // The lambda only sends the prepared string. Nothing reaches the instrument until the
            // executor runs the command, and CommandTimeOut from the base mapper bounds how long
            // it may take.
            return new InstrumentCommand(instrCommandInfo, () =>
            {
                Instrument.SendCommand(cmdStringPlateMovement);
            }, CommandTimeOut);
        }
        #endregion



        /// <summary>
        /// Handshake sequence part of connecting, this is primarily to find out what HW is there and read the current state of the machine
        /// </summary>
        public override Queue<IInstrumentCommand> Handshake()
        {
            // The enqueue order is the order in which the instrument receives the commands.
            // Version and EAK come first, then the clock, then the hardware and parameter queries
            // whose replies fill instrument state. Temperature and plate settings follow, and
            // status reporting is switched on last.
            var commands = new Queue<IInstrumentCommand>();

            string cmdString = null;
            string cmdStringTime = null;
            string cmdStringMeasurementMethods = null;
            string cmdStringDetectedConfiguration = null;
            string cmdStringDispensers = null;
            string cmdStringStartupChecks = null;
            string cmdStringResultScalingFactors = null;
            string cmdStringMechAndElectParams = null;
            string cmdStringTemperature = null;
            string cmdStringPlateMovement = null;
            string cmdStringStatusReport = null;

            CommandType commandTypeVersion;
            // Each step follows one pattern: format the command with an out type and out string,
            // wrap it with a lambda that captures that string, and enqueue it.
            InstrumentCmdParser.ParseCmdGetVersion(out commandTypeVersion, out cmdString);
            var command = new InstrumentCommand(new CommandInformation { CommandType = commandTypeVersion },
                () => { Instrument.SendCommand(cmdString); }, CommandTimeOut);
            commands.Enqueue(command);
            // CreateEAKCommand comes from the base mapper. It is sent straight after the version
            // query and before the clock is set.
            commands.Enqueue(CreateEAKCommand());

            CommandType commandTypeTime;
            // DateTime.Now is read while the queue is built, not when the command is sent. Any
            // wait before execution therefore shows up as a small clock offset on the instrument.
            InstrumentCmdParser.ParseCmdSetDateTime(DateTime.Now, out commandTypeTime, out cmdStringTime);
            var timeCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeTime },
                () => { Instrument.SendCommand(cmdStringTime); }, CommandTimeOut);
            commands.Enqueue(timeCommand);

            // retrieve available measurement methods since this is a new product...
            AlphaInstrument.ClearMeasurementMethods();
            // The measurement method list was cleared just above, at build time, so the replies to
            // this query rebuild it instead of adding to values from an earlier connection.
            CommandType commandTypeMeasurementMethods;
            InstrumentCmdParser.ParseCmdGetAvailableMeasurementMethods(out commandTypeMeasurementMethods, out cmdStringMeasurementMethods);
            var measurementMethodsCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeMeasurementMethods },
                () => { Instrument.SendCommand(cmdStringMeasurementMethods); }, CommandTimeOut);
            commands.Enqueue(measurementMethodsCommand);


            // retrieve detected configuration
            AlphaInstrument.DetectedHardware = null;
            // DetectedHardware was reset to null above. HandleReplyData sets it again when a
            // DetectedConfiguration report arrives, so if it is still null after the handshake, no
            // such report was handled.
            CommandType commandTypeDetectedConfiguration;
            InstrumentCmdParser.ParseCmdGetDetectedConfiguration(out commandTypeDetectedConfiguration, out cmdStringDetectedConfiguration);
            var detectedConfigurationCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeDetectedConfiguration },
                () => { Instrument.SendCommand(cmdStringDetectedConfiguration); }, CommandTimeOut);
            commands.Enqueue(detectedConfigurationCommand);


            // retrieve dispenser layout so the commands will have volume default
            AlphaInstrument.ClearDispensers();
            // The dispenser list was cleared above so the replies fill it fresh; the queued
            // commands read their default volumes from that list.
            CommandType commandTypeDispensers;
            InstrumentCmdParser.ParseCmdGetDispenserReports(out commandTypeDispensers, out cmdStringDispensers);
            var dispensersCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeDispensers },
                () => { Instrument.SendCommand(cmdStringDispensers); }, CommandTimeOut);
            commands.Enqueue(dispensersCommand);

            // retrieve Startup Checks Information Status report (first time)
            AlphaInstrument.ClearStartupChecks();
            AlphaInstrument.ReportGenerator.ClearStartupChecks();
            // Startup check data is cleared both on the instrument and in the report generator
            // before the query, so both copies are rebuilt from this handshake's replies.
            CommandType commandTypeStartupChecks;
            InstrumentCmdParser.ParseCmdGetStartupStatus(out commandTypeStartupChecks, out cmdStringStartupChecks);
            var startupChecksCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeStartupChecks },
                () => { Instrument.SendCommand(cmdStringStartupChecks); }, CommandTimeOut);
            commands.Enqueue(startupChecksCommand);


            //retrieve  the result scale factor during the handshake.
            AlphaInstrument.LuminoScalingFactor = null; //reset the value before getting the new scale factor
            AlphaInstrument.ReportGenerator.ClearResultScalingFactors(); //reset the values before getting the new scale factor
            // LuminoScalingFactor and the report generator's scaling factor entries were reset
            // just above, so a stale factor cannot survive if the reply is missing.
            CommandType commandTypeResultScalingFactors;
            InstrumentCmdParser.ParseCmdGetResultScalingFactors(out commandTypeResultScalingFactors, out cmdStringResultScalingFactors);
            var resultScalingFactorsCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeResultScalingFactors },
                () => { Instrument.SendCommand(cmdStringResultScalingFactors); }, CommandTimeOut);
            commands.Enqueue(resultScalingFactorsCommand);

            // The offset calibration date and the report generator's plate motor entries are reset
            // before the mechanical and electrical parameter query whose replies refill them.
            AlphaInstrument.LumiSensOffsetCalibrationDate = null;
            AlphaInstrument.ReportGenerator.ClearMechAndElectParamsPlateMotors();
            CommandType commandTypeMechAndElectParams;
            InstrumentCmdParser.ParseCmdGetMechAndElectParamsPlateMotors(out commandTypeMechAndElectParams, out cmdStringMechAndElectParams);
            var mechAndElectParamsCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeMechAndElectParams },
                () => { Instrument.SendCommand(cmdStringMechAndElectParams); }, CommandTimeOut);
            commands.Enqueue(mechAndElectParamsCommand);


            // int.MinValue marks the set temperature as unset and skips this command. Otherwise
            // the stored value is divided by 10 before formatting, so 370 is sent as 37.0 together
            // with SetTemperatureInterval.
            CommandType commandTypeSetTemperature;
            if (AlphaInstrument.IncubatorSetTemperature != int.MinValue)
            {
                InstrumentCmdParser.ParseCmdSetTemperature(AlphaInstrument.IncubatorSetTemperature / 10d, AlphaInstrument.SetTemperatureInterval, out commandTypeSetTemperature, out cmdStringTemperature);
                var set_temperature_command = new InstrumentCommand(new CommandInformation { CommandType = commandTypeSetTemperature },
                () => { Instrument.SendCommand(cmdStringTemperature); }, CommandTimeOut);
                commands.Enqueue(set_temperature_command);
            }

            // set plate movement params to 0, because there is no auto plate out and no auto plate inwards ! in handshake time.
            CommandType commandTypePlateMovement;
            // During the handshake, plate movement parameters are forced to no shaking with the
            // same values as GetPlateMoveToDefault, so the plate is not moved in or out
            // automatically.
            InstrumentCmdParser.SetPlateMoveParameters((uint)ShakeTypes.SHAKE_TYPE_NO_SHAKING, 100, 0, out commandTypePlateMovement, out cmdStringPlateMovement);

            var platemovementcmd = new InstrumentCommand(new CommandInformation { CommandType = commandTypePlateMovement },
            () => { Instrument.SendCommand(cmdStringPlateMovement); }, CommandTimeOut);
            commands.Enqueue(platemovementcmd);

            // report activation && polling timer start there...
            CommandType commandTypeStatusReportOn;
            // Switching status reporting on is the last command of this queue. Its Executed
            // handler carries the handshake on to the optional stage.
            InstrumentCmdParser.ParseCmdSetStatusReporting(true, out commandTypeStatusReportOn, out cmdStringStatusReport);
            var statusReportOnCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeStatusReportOn },
                () => { Instrument.SendCommand(cmdStringStatusReport); }, CommandTimeOut);
            // OptionalHandshakeCommands is built only when this command has executed. It therefore
            // reads module flags in the state that the earlier replies produced, not the state at
            // the time Handshake was called.
            statusReportOnCommand.Executed += (s, e) =>
            {
                NextCommands.Enqueue(OptionalHandshakeCommands());
            };
            commands.Enqueue(statusReportOnCommand);

            // While HandshakeInProgress is true, HandleReplyData turns any error reply into
            // ErrorDuringHandshake. The base timer is started with 10000 ms (10 s) before the
            // queue is returned.
            HandshakeInProgress = true;
            StartTimer(TimeSpan.FromMilliseconds(10000));
            return commands;
        }

        /// <summary>
        /// Goodbye sequence part of disconnect process, this will shut down the device in a proper way ending the connection heating/GC mode.
        /// </summary>
        /// <param name="isAppShutdown">if true byebye is requested by the application shutting down</param>
        public override Queue<IInstrumentCommand> Byebye(bool isAppShutdown = false)
        {

            // Sends, in order: plate movement parameters, status reporting off, stop temperature
            // monitoring, and gas control when its module is installed. Whichever command ends up
            // last clears TakingCommands in its Executed handler.
            Queue<IInstrumentCommand> commands = new Queue<IInstrumentCommand>();
            CommandType commandStatusReport;
            CommandType commandTypeStopTemp;
            CommandType commandTypePlateMovement;
            string cmdStringPlateMovement = null;
            string cmdStringStatusReport = null;
            string cmdStringTem = null;

            // Uses the same no-shaking plate movement values as the handshake, so the device is
            // left without automatic plate movement.
            InstrumentCmdParser.SetPlateMoveParameters((uint)ShakeTypes.SHAKE_TYPE_NO_SHAKING, 100, 0, out commandTypePlateMovement, out cmdStringPlateMovement);

            var platemovementcmd = new InstrumentCommand(new CommandInformation { CommandType = commandTypePlateMovement },
            () => { Instrument.SendCommand(cmdStringPlateMovement); }, CommandTimeOut);
            commands.Enqueue(platemovementcmd);

            // stop polling status reports
            InstrumentCmdParser.ParseCmdSetStatusReporting(false, out commandStatusReport, out cmdStringStatusReport);
            // Status reporting is switched off here; the handshake switched it on as its final
            // step.
            var cmdStatusRep = new InstrumentCommand(new CommandInformation { CommandType = commandStatusReport },
                () => { Instrument.SendCommand(cmdStringStatusReport); }, CommandTimeOut);

            commands.Enqueue(cmdStatusRep);

            // The stored set temperature is passed only when one exists and the application is not
            // shutting down; otherwise 0 is passed. Unlike the set command, this passes the raw
            // stored value (370, not 37.0). Convert.ToUInt16 accepts only 0 to 65535 and throws
            // OverflowException for other values.
            if (AlphaInstrument.IncubatorSetTemperature != int.MinValue && (!isAppShutdown))
            {
                InstrumentCmdParser.ParseCmdStopTemperatureMonitoring(Convert.ToUInt16(AlphaInstrument.IncubatorSetTemperature), out commandTypeStopTemp, out cmdStringTem);
            }
            else
            {
                InstrumentCmdParser.ParseCmdStopTemperatureMonitoring(0, out commandTypeStopTemp, out cmdStringTem);
            }
            var cmdStoptemp = new InstrumentCommand(new CommandInformation { CommandType = commandTypeStopTemp },
                () => { Instrument.SendCommand(cmdStringTem); }, CommandTimeOut);

            commands.Enqueue(cmdStoptemp);

            // The gas command is added only when the gas control module is installed. This flag is
            // set by HandleReplyData from configuration reports.
            if (AlphaInstrument.IsGasControlModuleInstalled)
            {
                string cmdStringGas;

                int? targetOxygen;
                int? targetCarbonDioxide;
                GetGasControlParameters(out targetOxygen, out targetCarbonDioxide);

                CommandType commandType;
                // On a normal disconnect with at least one target, the targets are sent again,
                // with a missing one sent as 0: O2 5 and CO2 null give 5 and 0. On application
                // shutdown, or when neither target is set, gas control is stopped instead.
                if (!isAppShutdown && (targetOxygen.HasValue || targetCarbonDioxide.HasValue))
                {
                    InstrumentCmdParser.FormatSetGasControlParameters((uint)(targetOxygen ?? 0), (uint)(targetCarbonDioxide ?? 0), true, out commandType, out cmdStringGas);
                }
                else
                {
                    InstrumentCmdParser.FormatStopGasControl(true, out commandType, out cmdStringGas);
                }

                var command = new InstrumentCommand(new CommandInformation { CommandType = commandType },
                    () => { Instrument.SendCommand(cmdStringGas); }, CommandTimeOut);

                // This gas command is the last in the queue, so TakingCommands is cleared only
                // after the whole goodbye sequence has executed.
                command.Executed += (s, e) =>
                {
                    Instrument.TakingCommands = false;
                };
                commands.Enqueue(command);
            }
            else
            {
                // Without a gas module, the stop temperature command is last in the queue, so the
                // same flag is cleared from its Executed handler.
                cmdStoptemp.Executed += (s, e) =>
                {
                    Instrument.TakingCommands = false;
                };
            }

            return commands;
        }

        /// <summary>
        /// Commands sent after the handshake: restores the incubator temperature and the gas control settings.
        /// </summary>
        public override Queue<IInstrumentCommand> PostHandshakeCommands()
        {
            // Re-applies settings stored on the instrument. The queue is empty when no set
            // temperature exists and no gas module is installed.
            var commands = new Queue<IInstrumentCommand>();
            string temperatureCmdString = null;

            // int.MinValue means no set temperature. A stored 370 is formatted as 37.0 with
            // SetTemperatureInterval, just as in the handshake.
            if (AlphaInstrument.GetInstrument().IncubatorSetTemperature != int.MinValue)
            {
                CommandType commandTypeTemperature;
                InstrumentCmdParser.ParseCmdSetTemperature(AlphaInstrument.IncubatorSetTemperature / 10d, AlphaInstrument.SetTemperatureInterval, out commandTypeTemperature, out temperatureCmdString);
                var temperatureCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeTemperature },
                    () => { Instrument.SendCommand(temperatureCmdString); }, CommandTimeOut);
                commands.Enqueue(temperatureCommand);
            }

            // The gas targets come from instrument state that GasControlParameterUpdateProcedure
            // wrote earlier. A missing target is sent as 0, and when both are null gas control is
            // stopped.
            if (AlphaInstrument.IsGasControlModuleInstalled)
            {
                string cmdStringGas;

                int? targetOxygen;
                int? targetCarbonDioxide;
                GetGasControlParameters(out targetOxygen, out targetCarbonDioxide);

                CommandType commandType;
                if (targetOxygen.HasValue || targetCarbonDioxide.HasValue)
                {
                    // Unlike Byebye, this passes GasReportInterval as the third argument of the
                    // set command.
                    InstrumentCmdParser.FormatSetGasControlParameters((uint)(targetOxygen ?? 0), (uint)(targetCarbonDioxide ?? 0), AlphaInstrument.GasReportInterval, out commandType, out cmdStringGas);
                }
                else
                {
                    InstrumentCmdParser.FormatStopGasControl(true, out commandType, out cmdStringGas);
                }

                var gasCommand = new InstrumentCommand(new CommandInformation { CommandType = commandType },
                    () => { Instrument.SendCommand(cmdStringGas); }, CommandTimeOut);
                commands.Enqueue(gasCommand);
            }

            return commands;
        }

        #region Other Instrument Procedures

        /// <summary>
        /// Process the instrument procedure.
        /// </summary>
        /// <param name="procedure">The procedure to hande.</param>
        public override Queue<IInstrumentCommand> ExecuteInstrumentProcedure(IInstrumentProcedure procedure)
        {
            // Each case casts the procedure to the class that matches its enum value. A procedure
            // object of a different class makes the cast throw InvalidCastException. Procedures
            // not listed here fall through to the base mapper.
            switch (procedure.Procedure)
            {
                case InstrumentAsyncProcedures.DefineLuminometricFilters:
                    return DefineLuminometricFilters((DefineFiltersProcedure)procedure);
                case InstrumentAsyncProcedures.GasControlParameterUpdate:
                    // The oxygen and carbon dioxide targets are nullable; a null target means that
                    // gas is not controlled.
                    return GasControlParameterUpdateProcedure(((ExtraDataUpdateProcedure)procedure).GasControlOxygenLevel, ((ExtraDataUpdateProcedure)procedure).GasControlCarbonDioxideLevel);
                case InstrumentAsyncProcedures.LATModuleCalibration:
                    return CalibrateLATModule(((LATModuleCalibrationProcedure)procedure).LATLuminoSerialNumber, ((LATModuleCalibrationProcedure)procedure).LATTRFSerialNumber, ((LATModuleCalibrationProcedure)procedure).LATAlphaSerialNumber);
                case InstrumentAsyncProcedures.ReadReports:
                    return GetReports(((GetReportsProcedure)procedure).Reports);
            }
            return base.ExecuteInstrumentProcedure(procedure);

        }

        /// <summary>
        /// First stage of a three-stage chain: calibrate, then reload measurement methods, then
        /// write and read back the serial numbers, re-read filters and fetch the lumino report.
        /// Each stage queues only its own commands and builds the next one from its Executed
        /// handler. The serial numbers are passed down as parameters.
        /// </summary>
        private Queue<IInstrumentCommand> CalibrateLATModule(string latLuminoModuleSerialNumber, string latTRFModuleSerialNumber, string latAlphaModuleSerialNumber)
        {
            string lcaCmdString = null;
            var commands = new Queue<IInstrumentCommand>();
            // Marks the procedure as started. It is finished through InstrumentAsyncProcedureDone
            // in three cases: on an error reply in the first two stages, when no lumino base
            // module is installed, or after the final lumino report command.
            Instrument.InstrumentAsyncProcedureStart(InstrumentAsyncProcedures.LATModuleCalibration);
            CommandType commandTypeLca;
            InstrumentCmdParser.ParseCmdLuminomoduleCalibration(out commandTypeLca, out lcaCmdString);
            var cmd = new InstrumentCommand(new CommandInformation { CommandType = commandTypeLca },
                                                      () => { Instrument.SendCommand(lcaCmdString); }, CommandTimeOut);
            cmd.Executed += (s, e) =>
            {
                // The handler reads the completion flags and status code from
                // InstrumentCmdEventArgs.
                var args = e as InstrumentCmdEventArgs;
                // On an error reply, the procedure is finished with the status code and a message
                // from GetErrorMessage, and no further stage is queued.
                if (args.IsError)
                {
                    Instrument.InstrumentAsyncProcedureDone(InstrumentAsyncProcedures.LATModuleCalibration, args.IsError,
                                                                args.CompletionStatusCode,
                                                                AlphaInstrument.GetErrorMessage(args.CompletionStatusCode, args.IsError, args.IsWarning, true));
                    return;
                }
                // On success, the status code is recorded and the measurement method reload is
                // pushed onto NextCommands as the next stage.
                Instrument.AddInstrumentStatusCode(args.CompletionStatusCode);
                NextCommands.Enqueue(CalibrateLATModulePostCalibrationCmdsGetMeasurementMethods(latLuminoModuleSerialNumber, latTRFModuleSerialNumber, latAlphaModuleSerialNumber));
            };
            commands.Enqueue(cmd);
            return commands;
        }

        private Queue<IInstrumentCommand> CalibrateLATModulePostCalibrationCmdsGetMeasurementMethods(string latLuminoModuleSerialNumber, string latTRFModuleSerialNumber, string latAlphaModuleSerialNumber)
        {
            string cmdStringMeasurementMethods = null;
            var commands = new Queue<IInstrumentCommand>();
            // The measurement method list is cleared before the query so that the replies to this
            // query alone rebuild it.
            AlphaInstrument.ClearMeasurementMethods();
            CommandType commandTypeGetmm;

            InstrumentCmdParser.ParseCmdGetAvailableMeasurementMethods(out commandTypeGetmm, out cmdStringMeasurementMethods);

            var cmd = new InstrumentCommand(new CommandInformation { CommandType = commandTypeGetmm },
                                                      () => { Instrument.SendCommand(cmdStringMeasurementMethods); }, CommandTimeOut);

            cmd.Executed += (s, e) =>
            {
                var args = e as InstrumentCmdEventArgs;
                if (args.IsError)
                {
                    Instrument.InstrumentAsyncProcedureDone(InstrumentAsyncProcedures.LATModuleCalibration, args.IsError,
                                                                args.CompletionStatusCode,
                                                                AlphaInstrument.GetErrorMessage(args.CompletionStatusCode, args.IsError, args.IsWarning, true));
                    return;
                }
                Instrument.AddInstrumentStatusCode(args.CompletionStatusCode);
                // Only a successful reload leads to the serial number stage; an error ends the
                // procedure the same way as in the first stage.
                NextCommands.Enqueue(CalibrateLATModulePostCalibrationCmdsSetSerialNumbers(latLuminoModuleSerialNumber, latTRFModuleSerialNumber, latAlphaModuleSerialNumber));
            };
            commands.Enqueue(cmd);
            return commands;
        }

        private Queue<IInstrumentCommand> CalibrateLATModulePostCalibrationCmdsSetSerialNumbers(string latLuminoModuleSerialNumber, string latTRFModuleSerialNumber, string latAlphaModuleSerialNumber)
        {
            Queue<IInstrumentCommand> commands = new Queue<IInstrumentCommand>();
            // The whole stage depends on the lumino base module. The TRF and Alpha serials are
            // handled only inside this branch, so without that module none of the three serials
            // are written.
            if (AlphaInstrument.IsLuminoBaseModuleInstalled)
            {
                CommandType ctPutLuminoSerial;
                string putLATLuminoCmdString;
                // Each module's serial is written and then read back. Both Executed handlers only
                // record the status code, so a failure here does not end the procedure before the
                // final report.
                InstrumentCmdParser.ParseCmdSaveLATLuminoSerialNumber(latLuminoModuleSerialNumber, out ctPutLuminoSerial, out putLATLuminoCmdString);
                var cmdPutLATSerial = new InstrumentCommand(new CommandInformation { CommandType = ctPutLuminoSerial },
                                                                      () => { Instrument.SendCommand(putLATLuminoCmdString); }, CommandTimeOut);
                cmdPutLATSerial.Executed += (s, e) =>
                {
                    var args = e as InstrumentCmdEventArgs;
                    Instrument.AddInstrumentStatusCode(args.CompletionStatusCode);
                };
                commands.Enqueue(cmdPutLATSerial);
                CommandType ctGetLuminoSerial;
                string cmdStringLATLuminoSerial;
                InstrumentCmdParser.ParseCmdGetInstalledLATLuminoSerialNumber(out ctGetLuminoSerial, out cmdStringLATLuminoSerial);
                var cmdGetLATLuminoSerial = new InstrumentCommand(new CommandInformation { CommandType = ctGetLuminoSerial },
                                                                      () => { Instrument.SendCommand(cmdStringLATLuminoSerial); }, CommandTimeOut);
                cmdGetLATLuminoSerial.Executed += (s, e) =>
                {
                    var args = e as InstrumentCmdEventArgs;
                    Instrument.AddInstrumentStatusCode(args.CompletionStatusCode);
                };
                commands.Enqueue(cmdGetLATLuminoSerial);

                // The TRF serial is written and read back only when the TRF module is installed,
                // using the same write-then-read pattern.
                if (AlphaInstrument.IsTrfModuleInstalled)
                {
                    CommandType ctPutLATTRFSerial;
                    string putLATTRFCmdString;
                    InstrumentCmdParser.ParseCmdSaveLATTRFSerialNumber(latTRFModuleSerialNumber, out ctPutLATTRFSerial, out putLATTRFCmdString);
                    var cmdPutLATTRFSerial = new InstrumentCommand(new CommandInformation { CommandType = ctPutLATTRFSerial },
                        () => { Instrument.SendCommand(putLATTRFCmdString); }, CommandTimeOut);
                    cmdPutLATTRFSerial.Executed += (s, e) =>
                    {
                        var args = e as InstrumentCmdEventArgs;
                        Instrument.AddInstrumentStatusCode(args.CompletionStatusCode);
                    };

                    commands.Enqueue(cmdPutLATTRFSerial);
                    CommandType ctGetLATTRFSerial;
                    string cmdStringLATTRFSerial;
                    InstrumentCmdParser.ParseCmdGetInstalledLATTRFSerialNumber(out ctGetLATTRFSerial, out cmdStringLATTRFSerial);
                    var cmdGetLATTRFSerial = new InstrumentCommand(new CommandInformation { CommandType = ctGetLATTRFSerial },
                                                                          () => { Instrument.SendCommand(cmdStringLATTRFSerial); }, CommandTimeOut);
                    cmdGetLATTRFSerial.Executed += (s, e) =>
                    {
                        var args = e as InstrumentCmdEventArgs;
                        Instrument.AddInstrumentStatusCode(args.CompletionStatusCode);
                    };
                    commands.Enqueue(cmdGetLATTRFSerial);
                }



                // The Alpha serial follows the same pattern and is only sent when the Alpha module
                // is installed.
                if (AlphaInstrument.IsAlphaModuleInstalled)
                {
                    CommandType ctPutLATAlphaSerial;
                    string putLATAlphaCmdString;
                    InstrumentCmdParser.ParseCmdSaveLATAlphaSerialNumber(latAlphaModuleSerialNumber, out ctPutLATAlphaSerial, out putLATAlphaCmdString);
                    var cmdPutLATAlphaSerial = new InstrumentCommand(new CommandInformation { CommandType = ctPutLATAlphaSerial },
                        () => { Instrument.SendCommand(putLATAlphaCmdString); }, CommandTimeOut);
                    cmdPutLATAlphaSerial.Executed += (s, e) =>
                    {
                        var args = e as InstrumentCmdEventArgs;
                        Instrument.AddInstrumentStatusCode(args.CompletionStatusCode);
                    };

                    commands.Enqueue(cmdPutLATAlphaSerial);
                    CommandType ctGetLATAlphaSerial;
                    string cmdStringLATAlphaSerial;
                    InstrumentCmdParser.ParseCmdGetInstalledLATAlphaSerialNumber(out ctGetLATAlphaSerial, out cmdStringLATAlphaSerial);
                    var cmdGetLATAlphaSerial = new InstrumentCommand(new CommandInformation { CommandType = ctGetLATAlphaSerial },
                                                                          () => { Instrument.SendCommand(cmdStringLATAlphaSerial); }, CommandTimeOut);
                    cmdGetLATAlphaSerial.Executed += (s, e) =>
                    {
                        var args = e as InstrumentCmdEventArgs;
                        Instrument.AddInstrumentStatusCode(args.CompletionStatusCode);
                    };
                    commands.Enqueue(cmdGetLATAlphaSerial);
                }
                // This will retrieve filters. We have to re-retrieve them since filters are HW dependent.
                AlphaInstrument.ClearFilters();
                // Filters were cleared just above and are re-read here. Each LATModuleUserFilter
                // report in the reply is added back through AddFilter in HandleReplyData.
                CommandType commandTypeCmdGetLuminometricFilters;
                string filterCmdString;
                InstrumentCmdParser.ParseCmdGetLuminometricFilters(out commandTypeCmdGetLuminometricFilters, out filterCmdString);
                var commandCmdGetLuminometricFilters = new InstrumentCommand(new CommandInformation { CommandType = commandTypeCmdGetLuminometricFilters },
                                                                      () => { Instrument.SendCommand(filterCmdString); }, CommandTimeOut);
                commands.Enqueue(commandCmdGetLuminometricFilters);

                CommandType ctLuminoReport;
                string cmdStringLuminoReport;
                InstrumentCmdParser.ParseCmdGetLuminoReport(out ctLuminoReport, out cmdStringLuminoReport);
                var cmdGetLuminoReport = new InstrumentCommand(new CommandInformation { CommandType = ctLuminoReport },
                                                                      () => { Instrument.SendCommand(cmdStringLuminoReport); }, CommandTimeOut);
                // The lumino report is the last command of the chain, so its Executed handler
                // finishes the procedure, passing on the error state and status code of that final
                // reply.
                cmdGetLuminoReport.Executed += (s, e) =>
                {
                    var args = e as InstrumentCmdEventArgs;
                    Instrument.InstrumentAsyncProcedureDone(InstrumentAsyncProcedures.LATModuleCalibration, args.IsError,
                                                                args.CompletionStatusCode,
                                                                AlphaInstrument.GetErrorMessage(args.CompletionStatusCode, args.IsError, args.IsWarning, true));

                };
                commands.Enqueue(cmdGetLuminoReport);
            }
            else
            {
                // Nothing is sent in this case. The procedure is finished at once as an error with
                // status code 32, and the returned queue is empty.
                const int latLuminoModuleNotInstalled = 32;
                Instrument.InstrumentAsyncProcedureDone(InstrumentAsyncProcedures.LATModuleCalibration, true,
                                                            latLuminoModuleNotInstalled,
                                                            AlphaInstrument.GetErrorMessage(latLuminoModuleNotInstalled, true, false, true));
            }
            return commands;
        }

        private Queue<IInstrumentCommand> DefineLuminometricFilters(DefineFiltersProcedure proc)
        {
            // All deletions are queued before all additions, so deleting and redefining the same
            // position in one procedure removes the old entry first. A final filter read refreshes
            // the cached list.
            var commands = new Queue<IInstrumentCommand>();

            // Delete filters
            foreach (var filter in proc.Deleted)
            {
                string cmdString;
                CommandType ct;
                // A deletion is identified by position, description and timestamp together.
                InstrumentCmdParser.FormatDeleteFilterCommand(filter.FilterPosition,
                                                              filter.Description, filter.TimeStamp, out ct, out cmdString);
                var c = new InstrumentCommand(new CommandInformation { CommandType = ct },
                    () => { Instrument.SendCommand(cmdString); }, CommandTimeOut);
                commands.Enqueue(c);
            }

            // Add filters
            foreach (var filter in proc.Added)
            {
                string cmdString;
                CommandType ct;
                // The extension argument is fixed at 0 for every filter added here.
                const uint ext = 0;
                InstrumentCmdParser.FormatDefineFilterCommand(filter.FilterPosition,
                                                              filter.Wavelength, filter.Bandwidth, filter.Description,
                                                              filter.TimeStamp, ext, out ct, out cmdString);
                var c = new InstrumentCommand(new CommandInformation { CommandType = ct },
                    () => { Instrument.SendCommand(cmdString); }, CommandTimeOut);
                commands.Enqueue(c);
            }

            // The cache is emptied before the filter read, so after the procedure it holds only
            // the filters the instrument reports.
            AlphaInstrument.ClearFilters();
            CommandType commandTypeCmdGetLuminometricFilters;
            string filterCmdString;
            InstrumentCmdParser.ParseCmdGetLuminometricFilters(out commandTypeCmdGetLuminometricFilters, out filterCmdString);
            var commandCmdGetLuminometricFilters = new InstrumentCommand(new CommandInformation { CommandType = commandTypeCmdGetLuminometricFilters },
                                                                  () => { Instrument.SendCommand(filterCmdString); }, CommandTimeOut);
            commands.Enqueue(commandCmdGetLuminometricFilters);

            // The queue is not returned directly. StartMultipleCommandProcedureExecution in the
            // base mapper wraps it under the DefineLuminometricFilters procedure id.
            return StartMultipleCommandProcedureExecution(commands, InstrumentAsyncProcedures.DefineLuminometricFilters);
        }

        private Queue<IInstrumentCommand> GasControlParameterUpdateProcedure(int? targetOxygen, int? targetCarbonDioxide)
        {
            var commands = new Queue<IInstrumentCommand>();
            // The targets are stored before any command is built, so PostHandshakeCommands and
            // Byebye reuse them later through GetGasControlParameters. Null for both means gas
            // control is off.
            AlphaInstrument.GasControlTargetOxygenLevel = targetOxygen;
            AlphaInstrument.GasControlTargetCarbonDioxideLevel = targetCarbonDioxide;

            string cmdStringGas;
            CommandType commandType;
            bool changingHumidification;
            if (targetOxygen.HasValue || targetCarbonDioxide.HasValue)
            {
                // A missing target is sent as 0: O2 null and CO2 50 give 0 and 50. The reply
                // interval comes from GasReportInterval.
                InstrumentCmdParser.FormatSetGasControlParameters((uint)(targetOxygen ?? 0), (uint)(targetCarbonDioxide ?? 0), AlphaInstrument.GasReportInterval, out commandType, out cmdStringGas);
                changingHumidification = true;
            }
            else
            {
                InstrumentCmdParser.FormatStopGasControl(true, out commandType, out cmdStringGas);
                changingHumidification = false;
            }

            var commandCmdGasControlUpdate = new InstrumentCommand(new CommandInformation { CommandType = commandType },
                () => { Instrument.SendCommand(cmdStringGas); }, CommandTimeOut);
            commands.Enqueue(commandCmdGasControlUpdate);

            // A plate-in command follows only when new targets were set, not when gas control was
            // stopped.
            if (changingHumidification)
            {
                CommandType ctPin;
                string cmdStringPin;
                InstrumentCmdParser.ParseCmdPlateIn(out ctPin, out cmdStringPin);

                var cmdPlateIn = new InstrumentCommand(new CommandInformation { CommandType = ctPin },
                                                      () => { Instrument.SendCommand(cmdStringPin); }, CommandTimeOut);
                commands.Enqueue(cmdPlateIn);
            }

            // Like the filter procedure, the queue is handed to the base
            // StartMultipleCommandProcedureExecution under its own procedure id.
            return StartMultipleCommandProcedureExecution(commands, InstrumentAsyncProcedures.GasControlParameterUpdate);
        }

        private void GetGasControlParameters(out int? targetOxygen, out int? targetCarbonDioxide)
        {
            // Copies both targets straight from instrument state. A null value means no target is
            // set for that gas.
            targetOxygen = AlphaInstrument.GasControlTargetOxygenLevel;
            targetCarbonDioxide = AlphaInstrument.GasControlTargetCarbonDioxideLevel;
        }
        #region Response Handling Utilities
        /// <summary>
        ///  Handle all replied data.
        /// </summary>
        /// <param name="response"></param>
        public override bool HandleReplyData(IResponse response)
        {

            // Handshake errors are flagged before the general error check. Both error paths return
            // false and never reach the base handler.
            if (HandshakeInProgress && response.IsError)
            {
                ErrorDuringHandshake = true;
                return false;
            }
            if (response.IsError)
                return false;

            // Replies without data are accepted without any parsing.
            if (!response.HasData)
                return true;

            // The same user defined parameter reply is offered to all three serial-number parsers.
            // Each serial number is stored only when its own parser succeeds, so a missing module
            // leaves the previous value in place.
            if (response.CommandType == CommandType.GetUserDefinedParameters)
            {
                string luminoSerialNumber;
                bool fatalError;
                // Each parser gets a new one-item list holding the raw reply. A parser that does
                // not succeed leaves the matching instrument property unchanged.
                if (InstrumentCmdParser.GetInstalledLATLuminoSerialNumber(new List<string> { response.ResponseString }, out luminoSerialNumber, out fatalError))
                {
                    AlphaInstrument.LATLuminoModuleSerialNumber = luminoSerialNumber;
                }

                string trfSerialNumber;
                if (InstrumentCmdParser.GetInstalledLATTRFSerialNumber(new List<string> { response.ResponseString }, out trfSerialNumber, out fatalError))
                {
                    AlphaInstrument.LATTRFModuleSerialNumber = trfSerialNumber;
                }
                string alphaSerialNumber;
                if (InstrumentCmdParser.GetInstalledLATAlphaSerialNumber(new List<string> { response.ResponseString }, out alphaSerialNumber, out fatalError))
                {
                    AlphaInstrument.LATAlphaModuleSerialNumber = alphaSerialNumber;
                }
            }

            // Report replies are dispatched on GetReportFormat. Filter and configuration reports
            // return true here. Replies handled by the report-builder cases, and all others,
            // continue to the base handler at the end.
            if (response.CommandType == CommandType.Report)
            {
                if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.LATModuleUserFilter)
                {
                    uint position;
                    uint wavelength;
                    uint bandwidth;
                    string description;
                    DateTime timestamp;
                    uint extensionStatus;
                    InstrumentCmdParser.ParseReportLatModuleUserFilterResponse(response.ResponseString, out position, out wavelength, out bandwidth, out description, out timestamp, out extensionStatus);
                    // The parsed unsigned fields are cast to int for AddFilter. The extension
                    // status that was parsed is not passed on.
                    AlphaInstrument.AddFilter((int)position, description, (int)wavelength, (int)bandwidth, timestamp);
                    return true;
                }
                if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.SavedConfiguration)
                {
                    DateTime timestamp;
                    IEnumerable<uint> features;
                    // A saved configuration replaces the whole measurement method list and sets
                    // the gas flag. It does not touch DetectedHardware.
                    InstrumentCmdParser.ParseReportSavedConfiguration(response.ResponseString, out timestamp, out features);
                    var hardwareInfo = ParseHardwareInfo(features);
                    AlphaInstrument.ClearMeasurementMethods();
                    AlphaInstrument.AddMeasurementMethods(hardwareInfo.MeasurementMethods);
                    AlphaInstrument.IsGasControlModuleInstalled = hardwareInfo.GasControlModulePresent;
                    return true;
                }
                if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.DetectedConfiguration)
                {
                    IEnumerable<uint> features;
                    InstrumentCmdParser.ParseReportDetectedConfiguration(response.ResponseString, out features);
                    var hardwareInfo = ParseHardwareInfo(features);
                    // A detected configuration is stored whole as DetectedHardware. Both
                    // configuration branches write IsGasControlModuleInstalled, so whichever reply
                    // is handled later decides it.
                    AlphaInstrument.DetectedHardware = hardwareInfo;
                    AlphaInstrument.IsGasControlModuleInstalled = hardwareInfo.GasControlModulePresent;
                    return true;
                }
                if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.ReferencePhotodiodeSpec)
                {

                    uint wavelength;
                    float value;
                    // The relative spec value for one wavelength is added to the report builder,
                    // which GetReports clears before requesting this report.
                    InstrumentCmdParser.ParseReportReferencePhotodiodeSpec(response.ResponseString, out wavelength, out value);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AddRefChannelPhotodiodeRelativeSpec(wavelength, value);
                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.MeasurementParamsADConverterPosSteps)
                {
                    List<string> measurementParamsADConverterPosSteps;
                    // The parsed list must hold at least three items. Item 0 is converted to
                    // UInt16 and items 1 and 2 to Int64; Convert throws FormatException or
                    // OverflowException for text that does not fit.
                    varioInstrument.InstrumentCmdParser.ParseReportMeasurementParamsADConverterPosSteps(response.ResponseString, out measurementParamsADConverterPosSteps);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AddMeasurementParamsADConverter(Convert.ToUInt16(measurementParamsADConverterPosSteps[0]), Convert.ToInt64(measurementParamsADConverterPosSteps[1]), Convert.ToInt64(measurementParamsADConverterPosSteps[2]));
                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.PMTLinearityCorrectionTables)
                {
                    InstrumentCmdParser.ExpandedDynamicRangePMTVoltages voltage;
                    uint percent;
                    float value;
                    // One correction table entry, made of the voltage, percent and value fields,
                    // is added for each report reply.
                    InstrumentCmdParser.ParseReportPmtLinearityCorrectionTables(response.ResponseString, out voltage, out percent, out value);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AddPmtLinearityCorrectionTable(voltage, percent, value);
                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.BandwidthSelection)
                {
                    List<int> bandwidths;
                    InstrumentCmdParser.ParseReportBandwidthSelection(response.ResponseString, out bandwidths);
                    // Bandwidth i is stored under enum value i of
                    // MeasurementParamsBandwidthSelection, so a reply listing two bandwidths fills
                    // entries 0 and 1 in order.
                    for (int i = 0; i < bandwidths.Count(); i++)
                        VarioInstrument.ReportGenerator.AddMeasurementParamsBandwidthSelection((InstrumentCmdParser.MeasurementParamsBandwidthSelection)i, bandwidths[i]);
                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.MeasurementParamsADConverterSDmV)
                {
                    InstrumentCmdParser.MeasurementParamsADConverterSDmV mpAdConv;
                    float fHalf, multiplier;
                    // The enum selector is stored with its two float fields, in the order the
                    // parser returns them.
                    InstrumentCmdParser.ParseReportMeasurementParamsADConverterSDmVSteps(response.ResponseString, out mpAdConv, out fHalf, out multiplier);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AddMeasurementParamsADConverterSDmV(mpAdConv, fHalf, multiplier);
                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.LastSuccessCalibrationPhase)
                {
                    uint lastSuccessPhase;
                    // Only the last successful calibration phase is kept; a later reply overwrites
                    // an earlier one.
                    InstrumentCmdParser.ParseReportLastSuccessCalibrationPhase(response.ResponseString, out lastSuccessPhase);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).LastSuccessFactoryCalibrationPhase = lastSuccessPhase;

                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.SubModuleInformation)
                {
                    uint moduleId;
                    List<string> moduleSerials;
                    // Sub-module serials are added under their module id. GetReports clears this
                    // list before requesting the general measurement report.
                    InstrumentCmdParser.ParseReportSubModuleInformation(response.ResponseString, out moduleId, out moduleSerials);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AddSubModuleInfo(moduleId, moduleSerials);
                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.FlashDarkCorrection)
                {
                    InstrumentCmdParser.FlashDarkCorrections channel;
                    long value;
                    // One dark correction value per channel is added. GetReports clears these
                    // entries for the AlphaScreen report.
                    InstrumentCmdParser.ParseReportFlashDarkCorrections(response.ResponseString, out channel, out value);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AddFlashDarkCorrection(channel, value);
                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.AlphaScreenLEDCurrent)
                {
                    float current;
                    // The LED current is a single value, so each reply replaces the previous one.
                    InstrumentCmdParser.ParseReportAlphaScreenLEDCurrent(response.ResponseString, out current);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AlphaScreenLEDCurrent = current;
                }
                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.LastEightADConversions)
                {
                    string channel;
                    uint gain;
                    long value;
                    // Each reply adds one conversion as channel, gain and value. GetReports clears
                    // these entries for the AlphaScreen report.
                    InstrumentCmdParser.ParseReportLastEightADConversions(response.ResponseString, out channel, out gain, out value);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AddLastEightADConversion(channel, gain, value);
                }

                else if (InstrumentCmdParser.GetReportFormat(response.ResponseString) == Reports.GasControlParameters)
                {
                    InstrumentCmdParser.GasControlModuleTypes type;
                    List<int> parameters;
                    // The parameters are kept as a list per gas control module type. They are
                    // cleared before the factory calibration report requests them.
                    InstrumentCmdParser.ParseReportGasControlParameters(response.ResponseString, out type, out parameters);
                    ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).AddGasControlParameter(type, parameters);
                }

            }
            // Besides unrecognised replies, this also receives user defined parameter replies
            // after the serial parsing above, and every report that only fed the report builder.
            return base.HandleReplyData(response);
        }


        /// <summary>
        /// Splits a raw reply into its command type, flags and completion status through
        /// InstrumentCmdParser, then builds the response object through the base CreateResponse.
        /// </summary>
        public override IResponse ParseResponse(string response)
        {
            CommandType commandType;
            bool isResponse, isRpv, isError, isWarning, hasData, isInvalidParameter;
            uint completionStatusCode;
            // The parser reports the completion status code as unsigned; it is cast to int for
            // CreateResponse.
            InstrumentCmdParser.ParseResponse(response, out commandType, out isResponse, out isRpv, out isError, out isWarning, out hasData, out isInvalidParameter, out completionStatusCode);
            return CreateResponse(response,
                                  commandType,
                                  isResponse,
                                  isRpv,
                                  isError,
                                  isWarning,
                                  hasData,
                                  isInvalidParameter,
                                  (int)completionStatusCode);
        }

        /// <summary>
        /// Maps feature codes: 0 to 12 are cast straight to MeasureMethod, and 13, 14 and 15 set
        /// the gas, TRF and Alpha module flags. Any other code throws ArgumentOutOfRangeException
        /// naming features, so one unknown code rejects the whole report. For example, codes 0, 3
        /// and 13 give methods 0 and 3 with only the gas flag set.
        /// </summary>
        private static HardwareInfo ParseHardwareInfo(IEnumerable<uint> features)
        {
            var hardwareInfo = new List<MeasureMethod>();
            var gasControlModulePresent = false;
            var trfModulePresent = false;
            var alphaModulePresent = false;
            foreach (var feature in features)
            {
                switch (feature)
                {
                    // Method codes keep their reply order. A repeated code is added again, while
                    // repeated module codes only set their flag to true again.
                    case 0U:
                    case 1U:
                    case 2U:
                    case 3U:
                    case 4U:
                    case 5U:
                    case 6U:
                    case 7U:
                    case 8U:
                    case 9U:
                    case 10U:
                    case 11U:
                    case 12U:
                        hardwareInfo.Add((MeasureMethod)feature);
                        continue;
                    case 13U:
                        gasControlModulePresent = true;
                        continue;
                    case 14U:
                        trfModulePresent = true;
                        continue;
                    case 15U:
                        alphaModulePresent = true;
                        continue;
                    default:
                        throw new ArgumentOutOfRangeException("features");
                }
            }
            // An empty feature list gives no methods and all three module flags false.
            return new HardwareInfo(hardwareInfo, gasControlModulePresent, trfModulePresent, alphaModulePresent);
        }
        #endregion

        #region Reports
        /// <summary>
        /// Runs once status reporting is on during the handshake. With a lumino base module it
        /// re-reads the filters and installed LAT serials, then the lumino report, whose completion
        /// ends the handshake. Without that module, the handshake is declared done at once and an
        /// empty queue is returned.
        /// </summary>
        private Queue<IInstrumentCommand> OptionalHandshakeCommands()
        {
            var commands = new Queue<IInstrumentCommand>();
            if (AlphaInstrument.IsLuminoBaseModuleInstalled)
            {
                CommandType commandTypeFilters;
                string filterCmdString = null;
                // The filter cache is cleared at build time so the filter reports that follow
                // rebuild it.
                AlphaInstrument.ClearFilters();
                InstrumentCmdParser.ParseCmdGetLuminometricFilters(out commandTypeFilters, out filterCmdString);
                var filterCommand = new InstrumentCommand(new CommandInformation { CommandType = commandTypeFilters },
                    () => { Instrument.SendCommand(filterCmdString); }, CommandTimeOut);
                commands.Enqueue(filterCommand);


                CommandType ctLATLuminoSerial;
                string cmdStringLATLuminoSerial = null;
                // The serial read-backs are queued only for installed modules, in the same order
                // as in the calibration chain: lumino, TRF, then Alpha.
                InstrumentCmdParser.ParseCmdGetInstalledLATLuminoSerialNumber(out ctLATLuminoSerial, out cmdStringLATLuminoSerial);
                var cmdLATLuminoSerial = new InstrumentCommand(new CommandInformation { CommandType = ctLATLuminoSerial },
                                                      () => { Instrument.SendCommand(cmdStringLATLuminoSerial); }, CommandTimeOut);
                commands.Enqueue(cmdLATLuminoSerial);

                if (AlphaInstrument.IsTrfModuleInstalled)
                {
                    CommandType ctLATTRFSerial;
                    string cmdStringLATTRFSerial = null;
                    InstrumentCmdParser.ParseCmdGetInstalledLATTRFSerialNumber(out ctLATTRFSerial, out cmdStringLATTRFSerial);
                    var cmdLATTRFSerial = new InstrumentCommand(new CommandInformation { CommandType = ctLATTRFSerial },
                        () => { Instrument.SendCommand(cmdStringLATTRFSerial); }, CommandTimeOut);
                    commands.Enqueue(cmdLATTRFSerial);
                }

                if (AlphaInstrument.IsAlphaModuleInstalled)
                {
                    CommandType ctLATAlphaSerial;
                    string cmdStringLATAlphaSerial = null;
                    InstrumentCmdParser.ParseCmdGetInstalledLATAlphaSerialNumber(out ctLATAlphaSerial, out cmdStringLATAlphaSerial);
                    var cmdLATAlphaSerial = new InstrumentCommand(new CommandInformation { CommandType = ctLATAlphaSerial },
                        () => { Instrument.SendCommand(cmdStringLATAlphaSerial); }, CommandTimeOut);
                    commands.Enqueue(cmdLATAlphaSerial);
                }
                CommandType ctLuminoReport;
                string cmdStringLuminoReport = null;
                InstrumentCmdParser.ParseCmdGetLuminoReport(out ctLuminoReport, out cmdStringLuminoReport);
                var cmdLuminoReport = new InstrumentCommand(new CommandInformation { CommandType = ctLuminoReport },
                                                      () => { Instrument.SendCommand(cmdStringLuminoReport); }, CommandTimeOut);
                // The lumino report is last in this queue, so NewLatModulesHandshakeDone ends the
                // handshake only after every command above it has executed.
                cmdLuminoReport.Executed += NewLatModulesHandshakeDone;
                commands.Enqueue(cmdLuminoReport);
            }
            else
            {
                // HandshakeDone(true) is called here while the queue is still being built, before
                // any command of it is sent.
                HandshakeDone(true);
            }
            return commands;
        }

        private void NewLatModulesHandshakeDone(object s, EventArgs e)
        {
            // Calls the base HandshakeDone(true) when the lumino report command has executed.
            HandshakeDone(true);
        }

        /// <summary>
        /// Create reports depending on the report content.
        /// </summary>
        /// <param name="reports">Reports selected by user.</param>
        private Queue<IInstrumentCommand> GetReports(IEnumerable<ReportType> reports)
        {
            // BuildReportContent from the base mapper fills the shared lists for the generic part
            // of a report. The cases below add Alpha-specific report ids, and
            // BuildReportExportCommand turns everything into the returned queue.
            List<ReportData> reportDatasList = new List<ReportData>();

            // Marks the ReadReports procedure as started before any report command is built.
            Instrument.InstrumentAsyncProcedureStart(InstrumentAsyncProcedures.ReadReports);

            List<Reports> reportCommands = new List<Reports>();
            List<CommandType> commandTypes = new List<CommandType>();
            foreach (var report in reports)
            {
                switch (report)
                {
                    // The general measurement report skips BuildReportContent and requests only
                    // the listed reports. The filter and sub-module caches are cleared first so
                    // that the replies rebuild them.
                    case ReportType.GeneralMeasurementReport:
                        // Add LATModule Filter to ReportData.
                        AlphaInstrument.ClearFilters();
                        reportCommands.Add(Reports.AlphaScreenLEDCurrent);
                        reportCommands.Add(Reports.LATModuleUserFilter);
                        reportCommands.Add(Reports.Configuration);
                        ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).ClearSubModuleInfo();
                        reportCommands.Add(Reports.SubModuleInformation);
                        reportCommands.Add(Reports.Startup);
                        break;
                    case ReportType.FactoryCalibrationReport:
                        // The factory calibration report adds the last successful calibration
                        // phase to the base content.
                        BuildReportContent(reportDatasList, reportCommands, commandTypes, report);
                        reportCommands.Add(Reports.LastSuccessCalibrationPhase);
                        // Gas control parameters are requested only when the gas module is
                        // installed, and their builder entries are cleared first.
                        if (AlphaInstrument.IsGasControlModuleInstalled)
                        {
                            ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).ClearGasControlParameters();
                            reportCommands.Add(Reports.GasControlParameters);
                        }
                        break;
                    case ReportType.DynamicRange:
                        // Before the spec and correction table reports are requested, the report
                        // builder's entries for them are cleared so that replies do not add to
                        // values from an earlier run.
                        BuildReportContent(reportDatasList, reportCommands, commandTypes, report);
                        ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).ClearRefChannelPhotodiodeRelativeSpecs();
                        ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).ClearPmtLinearityCorrectionTables();
                        reportCommands.Add(Reports.ReferencePhotodiodeSpec);
                        reportCommands.Add(Reports.PMTLinearityCorrectionTables);
                        break;

                    case ReportType.AlphaScreen:
                        // Flash dark corrections and the last conversions are cleared in the
                        // builder before they are requested.
                        BuildReportContent(reportDatasList, reportCommands, commandTypes, report);
                        ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).ClearFlashDarkCorrections();
                        ((ReportDataBuilder)(AlphaInstrument.ReportGenerator)).ClearLastEightADConversions();
                        reportCommands.Add(Reports.FlashDarkCorrection);
                        reportCommands.Add(Reports.LastEightADConversions);
                        break;
                    default:
                        // Other report types get only the content that BuildReportContent
                        // produces.
                        BuildReportContent(reportDatasList, reportCommands, commandTypes, report);
                        break;
                }
            }
            // The original report selection is passed along with the collected lists, so the
            // export command knows which reports were asked for.
            return BuildReportExportCommand(reports, reportDatasList, reportCommands, commandTypes);
        }

        #endregion
        #endregion



        /// <summary>
        /// Handle all response data to attach alpha specific data.
        /// </summary>
        protected override void PreProcessResponse(IResponse response)
        {
            // The base processing runs first. Only gas control replies that carry data get the
            // oxygen and carbon dioxide levels attached.
            base.PreProcessResponse(response);
            // Update gas control status
            if (response.CommandType == CommandType.GasControl && response.HasData)
            {
                uint? oxygen;
                uint? carbonDioxide;
                // The raw O2 and CO2 readings are parsed first and then converted to decimal
                // levels; either level may be null.
                InstrumentCmdParser.ParseGasControlStatus(response.ResponseString, out oxygen, out carbonDioxide);
                decimal? oxygenLevel;
                decimal? carbonDioxideLevel;
                InstrumentCmdParser.GetGasControlStatus(oxygen, carbonDioxide, out oxygenLevel, out carbonDioxideLevel);
                response.OxygenLevel = oxygenLevel;
                response.CarbonDioxideLevel = carbonDioxideLevel;
                // The run log message becomes the two levels in invariant culture, so the decimal
                // mark is a dot, with '-' for a missing level: 5.2 and null give "5.2 -". When
                // both levels are null, RunLogData is set to null, dropping the entry.
                if (response.RunLogData != null)
                {
                    if (oxygenLevel != null || carbonDioxideLevel != null)
                    {
                        string o2level = "-";
                        string co2level = "-";
                        if (oxygenLevel != null)
                        {
                            o2level = response.OxygenLevel.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (carbonDioxideLevel != null)
                        {
                            co2level = response.CarbonDioxideLevel.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        response.RunLogData.Message = string.Format("{0} {1}", o2level, co2level);
                    }
                    else
                    {
                        response.RunLogData = null;
                    }
                }
            }
        }
    }
}
