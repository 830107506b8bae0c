using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.Instrument;

namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    /// <summary>
    /// Builds the command queues of the reader, runs them and hands the replies to the instrument.
    /// </summary>
    public abstract class CommandMapper
    {
        private readonly object _handshakeLock = new object();
        private Timer _handshakeTimer;
        private int _lastErrorCode;

        /// <summary>
        /// Initializes a new instance of the CommandMapper class.
        /// </summary>
        /// <param name="instrument">The instrument that the commands are sent to.</param>
        protected CommandMapper(IInstrument instrument)
        {
            Instrument = instrument;
            NextCommands = new Queue<Queue<IInstrumentCommand>>();
        }

        #region Properties

        /// <summary>
        /// The instrument that the commands are sent to.
        /// </summary>
        protected IInstrument Instrument { get; private set; }

        /// <summary>
        /// The instrument as a reader of this layer.
        /// </summary>
        protected Instrument VarioInstrument { get { return Instrument as Instrument; } }

        /// <summary>
        /// How long a command waits for each reply line.
        /// </summary>
        protected TimeSpan CommandTimeOut { get { return TimeSpan.FromSeconds(30); } }

        /// <summary>
        /// Queues that command handlers add; they run after the running queue.
        /// </summary>
        protected Queue<Queue<IInstrumentCommand>> NextCommands { get; private set; }

        /// <summary>
        /// A handshake has started and not ended.
        /// </summary>
        protected bool HandshakeInProgress { get; set; }

        /// <summary>
        /// A reply of the running handshake has reported an error.
        /// </summary>
        protected bool ErrorDuringHandshake { get; set; }

        #endregion

        #region Command queues

        /// <summary>
        /// Commands that move the plate to its default position.
        /// </summary>
        public abstract Queue<IInstrumentCommand> GetPlateMoveToDefault();

        /// <summary>
        /// Commands that connect to the reader and read its hardware and state.
        /// </summary>
        public abstract Queue<IInstrumentCommand> Handshake();

        /// <summary>
        /// Commands that end the connection.
        /// </summary>
        /// <param name="isAppShutdown">The application is shutting down.</param>
        public abstract Queue<IInstrumentCommand> Byebye(bool isAppShutdown = false);

        /// <summary>
        /// Commands that restore the settings after the handshake.
        /// </summary>
        public abstract Queue<IInstrumentCommand> PostHandshakeCommands();

        /// <summary>
        /// Commands of an instrument procedure; none for a procedure that this layer does not know.
        /// </summary>
        /// <param name="procedure">The procedure.</param>
        public virtual Queue<IInstrumentCommand> ExecuteInstrumentProcedure(IInstrumentProcedure procedure)
        {
            return new Queue<IInstrumentCommand>();
        }

        /// <summary>
        /// Creates the command that acknowledges the errors of the reader.
        /// </summary>
        protected IInstrumentCommand CreateEAKCommand()
        {
            CommandType commandType;
            string commandString;
            InstrumentCmdParser.ParseCmdErrorAcknowledge(out commandType, out commandString);
            return new InstrumentCommand(new CommandInformation { CommandType = commandType, CommandString = commandString },
                () => { Instrument.SendCommand(commandString); }, CommandTimeOut);
        }

        /// <summary>
        /// Starts the procedure and ends it with the error state of the last command of the queue.
        /// </summary>
        /// <param name="commands">Commands of the procedure.</param>
        /// <param name="procedure">The procedure.</param>
        protected Queue<IInstrumentCommand> StartMultipleCommandProcedureExecution(Queue<IInstrumentCommand> commands, InstrumentAsyncProcedures procedure)
        {
            Instrument.InstrumentAsyncProcedureStart(procedure);
            ((InstrumentCommand)commands.Last()).Executed += (s, e) =>
            {
                var args = (InstrumentCmdEventArgs)e;
                Instrument.InstrumentAsyncProcedureDone(procedure, args.IsError, args.CompletionStatusCode, GetErrorMessage(args));
            };
            return commands;
        }

        /// <summary>
        /// Adds the requests of the base reports whose data the given report kind shows.
        /// </summary>
        /// <param name="reportDatas">Report data built so far.</param>
        /// <param name="reportCommands">Reports to request.</param>
        /// <param name="commandTypes">Command types of the requests.</param>
        /// <param name="report">Report kind.</param>
        protected void BuildReportContent(List<ReportData> reportDatas, List<Reports> reportCommands, List<CommandType> commandTypes, ReportType report)
        {
            var requests = new Reports[0];
            switch (report)
            {
                case ReportType.General:
                    requests = new[] { Reports.Configuration, Reports.Startup, Reports.ResultScalingFactors, Reports.PMTVoltages, Reports.Dispenser };
                    break;
                case ReportType.ActualMotorPosSteps:
                    requests = new[] { Reports.ActualMotorPosSteps };
                    break;
                case ReportType.MeasurementParams:
                    requests = new[] { Reports.FactoryCalibrationData, Reports.DynRangeVoltagesLumiSens, Reports.DynRangeVoltagesEmission, Reports.BandwidthSelection,
                                       Reports.MeasurementParamsADConverterPosSteps, Reports.MeasurementParamsADConverterSDmV };
                    break;
                case ReportType.MechanicalElectronicsParams:
                    requests = new[] { Reports.PlateMotors, Reports.GratingControls, Reports.TemperatureADOffsetsLimits, Reports.HeatingElements, Reports.DefaultPlateParams };
                    break;
            }
            reportCommands.AddRange(requests.Except(reportCommands).ToList());
        }

        /// <summary>
        /// Queues one request per report and, when the last has executed, builds the report data of each
        /// report kind and ends the report reading procedure with them.
        /// </summary>
        /// <param name="reports">Report kinds selected.</param>
        /// <param name="reportDatas">Receives the report data.</param>
        /// <param name="reportCommands">Reports to request.</param>
        /// <param name="commandTypes">Receives the command types of the requests.</param>
        protected Queue<IInstrumentCommand> BuildReportExportCommand(IEnumerable<ReportType> reports, List<ReportData> reportDatas, List<Reports> reportCommands, List<CommandType> commandTypes)
        {
            var commands = new Queue<IInstrumentCommand>();
            foreach (var report in reportCommands)
            {
                CommandType commandType;
                string commandString;
                InstrumentCmdParser.ParseCmdGetReport(report, out commandType, out commandString);
                commandTypes.Add(commandType);
                commands.Enqueue(new InstrumentCommand(new CommandInformation { CommandType = commandType, CommandString = commandString },
                    () => { Instrument.SendCommand(commandString); }, CommandTimeOut));
            }
            EventHandler done = (s, e) =>
            {
                var args = (InstrumentCmdEventArgs)e;
                reportDatas.AddRange(reports.Select(VarioInstrument.ReportGenerator.BuildData));
                ((BaseInstrument)Instrument).InstrumentAsyncProcedureDone(InstrumentAsyncProcedures.ReadReports, args.IsError, args.CompletionStatusCode, GetErrorMessage(args), reportDatas);
            };
            if (commands.Count == 0)
            {
                done(this, new InstrumentCmdEventArgs(false, false, 0));
            }
            else
            {
                ((InstrumentCommand)commands.Last()).Executed += done;
            }
            return commands;
        }

        #endregion

        #region Handshake

        /// <summary>
        /// Starts the timer that ends the handshake as failed when it runs out first.
        /// </summary>
        /// <param name="timeout">Time the handshake may take.</param>
        protected void StartTimer(TimeSpan timeout)
        {
            _handshakeTimer?.Dispose();
            _handshakeTimer = new Timer(state => HandshakeDone(false), null, timeout, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Ends the running handshake: stops the timer and tells the instrument, failed when a reply reported an error.
        /// </summary>
        /// <param name="success">The handshake has succeeded.</param>
        protected void HandshakeDone(bool success)
        {
            lock (_handshakeLock)
            {
                if (!HandshakeInProgress)
                {
                    return;
                }
                _handshakeTimer?.Dispose();
                HandshakeInProgress = false;
                if (ErrorDuringHandshake)
                {
                    ErrorDuringHandshake = false;
                    VarioInstrument.SetHandshakeDone(false, true, _lastErrorCode, ((BaseInstrument)Instrument).GetErrorMessage(_lastErrorCode, true, false));
                }
                else
                {
                    VarioInstrument.SetHandshakeDone(success);
                }
            }
        }

        #endregion

        #region Command loop

        /// <summary>
        /// Runs a queue: executes each command, hands each reply line through the mapper until the final one,
        /// raises the command's Executed and then runs the queues that the handlers added. Stops when the reader
        /// sends no line within a command's time-out.
        /// </summary>
        /// <param name="commands">Commands to run.</param>
        /// <returns>The replies.</returns>
        public IList<IResponse> Execute(Queue<IInstrumentCommand> commands)
        {
            var responses = new List<IResponse>();
            NextCommands.Enqueue(commands);
            while (NextCommands.Count > 0)
            {
                var queue = NextCommands.Dequeue();
                while (queue.Count > 0)
                {
                    var command = queue.Dequeue();
                    command.Execute();
                    Response response;
                    do
                    {
                        var line = ((BaseInstrument)Instrument).ReadResponse(command.TimeOut);
                        if (line == null)
                        {
                            NextCommands.Clear();
                            return responses;
                        }
                        response = (Response)HandleResponse(line);
                        responses.Add(response);
                    }
                    while (!response.IsExecuted);
                    command.OnExecuted(new InstrumentCmdEventArgs(response.IsError, response.IsWarning, (int)response.CompletionStatusCode));
                }
            }
            return responses;
        }

        /// <summary>
        /// Runs the commands of a protocol step through the command loop; the step takes each reply.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <returns>The measurement data of the step's replies.</returns>
        public IList<IMeasurementData> Execute(IExecutableStep step)
        {
            var commands = new Queue<IInstrumentCommand>();
            foreach (var information in step.GetCommands())
            {
                var commandString = information.CommandString;
                commands.Enqueue(new InstrumentCommand(information, () => { Instrument.SendCommand(commandString); }, CommandTimeOut));
            }
            var data = new List<IMeasurementData>();
            foreach (var response in Execute(commands))
            {
                step.HandleReply(response);
                if (response.MeasurementData != null)
                {
                    data.Add(response.MeasurementData);
                }
            }
            return data;
        }

        /// <summary>
        /// Hands one reply line through ParseResponse, PreProcessResponse and HandleReplyData; an error reply
        /// during the handshake ends it as failed.
        /// </summary>
        /// <param name="line">Reply line.</param>
        /// <returns>The reply.</returns>
        public IResponse HandleResponse(string line)
        {
            var response = ParseResponse(line);
            PreProcessResponse(response);
            HandleReplyData(response);
            if (response.IsError)
            {
                _lastErrorCode = (int)((Response)response).CompletionStatusCode;
            }
            if (HandshakeInProgress && ErrorDuringHandshake)
            {
                HandshakeDone(false);
            }
            return response;
        }

        #endregion

        #region Response handling

        /// <summary>
        /// Parses a reply line.
        /// </summary>
        /// <param name="response">Reply line.</param>
        public abstract IResponse ParseResponse(string response);

        /// <summary>
        /// Creates a reply from the flags in the order in which the parser gives them.
        /// </summary>
        protected IResponse CreateResponse(string response, CommandType commandType, bool isInformationOnly, bool hasData, bool isExecuting, bool isExecuted, bool isError, bool isWarning, int completionStatusCode)
        {
            return new Response
            {
                ResponseString = response, CommandType = commandType, HasData = hasData,
                IsExecuted = isExecuted, IsError = isError, IsWarning = isWarning, CompletionStatusCode = (uint)completionStatusCode
            };
        }

        /// <summary>
        /// Prepares a reply before its data is handled: a data line goes to the run log.
        /// </summary>
        /// <param name="response">The reply.</param>
        protected virtual void PreProcessResponse(IResponse response)
        {
            if (response.HasData)
            {
                response.RunLogData = new RunLogData { Message = response.ResponseString };
            }
        }

        /// <summary>
        /// Stores what the base replies carry: version and identity, startup checks, dispensers, scaling
        /// factors and the other base reports.
        /// </summary>
        /// <param name="response">The reply.</param>
        /// <returns><c>false</c> for an error reply; otherwise <c>true</c>.</returns>
        public virtual bool HandleReplyData(IResponse response)
        {
            if (response.IsError)
            {
                return false;
            }
            if (!response.HasData)
            {
                return true;
            }
            if (response.CommandType == CommandType.Version)
            {
                Version version;
                string serialNumber;
                uint plateTrayCode;
                InstrumentCmdParser.ParseRpyVersion(response.ResponseString, out version, out serialNumber, out plateTrayCode);
                VarioInstrument.MajorVersion = version.Major;
                VarioInstrument.MinorVersion = version.Minor;
                VarioInstrument.Build = version.Build;
                VarioInstrument.SerialNumber = serialNumber;
                VarioInstrument.PlateTrayCode = plateTrayCode;
                return true;
            }
            if (response.CommandType == CommandType.Report)
            {
                HandleReport(response.ResponseString, VarioInstrument.ReportGenerator);
            }
            return true;
        }

        private void HandleReport(string line, ReportDataBuilder report)
        {
            int item;
            string value;
            MeasureMethod method;
            double number;
            DateTime date;
            switch (InstrumentCmdParser.GetReportFormat(line))
            {
                case Reports.Configuration:
                    float intensity;
                    InstrumentCmdParser.ParseReportConfiguration(line, out intensity);
                    report.FlashLampRelativeIntensity = intensity;
                    break;
                case Reports.Startup:
                    InstrumentCmdParser.ParseReportItem(line, out item, out value);
                    VarioInstrument.AddStartupCheck(item, (CheckStatus)Convert.ToInt32(value));
                    report.AddStartupCheck(item, (CheckStatus)Convert.ToInt32(value));
                    break;
                case Reports.Dispenser:
                    DispenserProperties dispenser;
                    InstrumentCmdParser.ParseReportDispenser(line, out dispenser);
                    VarioInstrument.AddDispenser(dispenser);
                    break;
                case Reports.ResultScalingFactors:
                    InstrumentCmdParser.ParseReportMethodValue(line, out method, out number, out date);
                    report.AddResultScalingFactor(method, number, date);
                    if (method == MeasureMethod.Luminescence)
                    {
                        VarioInstrument.LuminoScalingFactor = number;
                        VarioInstrument.LuminoModuleCalibrationDate = date;
                    }
                    break;
                case Reports.PMTVoltages:
                    InstrumentCmdParser.ParseReportMethodValue(line, out method, out number, out date);
                    report.AddPMTVoltage(method, number, date);
                    break;
                case Reports.PlateMotors:
                    InstrumentCmdParser.ParseReportItem(line, out item, out value);
                    report.AddMechAndElectParamsPlateMotor((InstrumentCmdParser.PlateMotors)item, value);
                    if (item == (int)InstrumentCmdParser.PlateMotors.LATPMTOffsetCalibrationDate)
                    {
                        VarioInstrument.LumiSensOffsetCalibrationDate = InstrumentCmdParser.FromInstrumentDateTime(value);
                    }
                    break;
                case Reports.ActualMotorPosSteps:
                    InstrumentCmdParser.ParseReportItem(line, out item, out value);
                    report.AddActualMotorPosStep((InstrumentCmdParser.ActualMotorPosSteps)item, Convert.ToInt32(value));
                    break;
                case Reports.FactoryCalibrationData:
                    InstrumentCmdParser.ParseReportItem(line, out item, out value);
                    report.AddMeasurementParamsFactoryCalibrationData((InstrumentCmdParser.MeasurementParamsFactoryCalibrationData)item, value);
                    break;
                case Reports.DynRangeVoltagesLumiSens:
                    InstrumentCmdParser.ParseReportItem(line, out item, out value);
                    report.AddMeasurementParamsDynRangeVoltagesLumiSens((InstrumentCmdParser.MeasurementParamsDynRangeVoltagesLumiSens)item, value);
                    break;
                case Reports.DynRangeVoltagesEmission:
                    InstrumentCmdParser.ParseReportItem(line, out item, out value);
                    report.AddMeasurementParamsDynRangeVoltagesEmission((InstrumentCmdParser.MeasurementParamsDynRangeVoltagesEmission)item, Convert.ToInt32(value));
                    break;
                case Reports.GratingControls:
                    InstrumentCmdParser.GratingControls grating;
                    int offset, homeReference, constant;
                    InstrumentCmdParser.ParseReportGratingControl(line, out grating, out offset, out homeReference, out constant);
                    report.AddMechAndElectParamsGratingControl(grating, offset, homeReference, constant);
                    break;
                case Reports.TemperatureADOffsetsLimits:
                    InstrumentCmdParser.ParseReportItem(line, out item, out value);
                    report.AddMechAndElectParamsTemperatureADOffsetsLimit((InstrumentCmdParser.MechAndElectParamsTemperatureADOffsetsLimits)item, Convert.ToInt32(value));
                    break;
                case Reports.HeatingElements:
                    InstrumentCmdParser.TemperatureElements element;
                    HeatingElement heatingElement;
                    InstrumentCmdParser.ParseReportHeatingElement(line, out element, out heatingElement);
                    report.AddMechAndElectParamsHeatingElement(element, heatingElement);
                    break;
                case Reports.DefaultPlateParams:
                    InstrumentCmdParser.ParseReportItem(line, out item, out value);
                    report.AddMechAndElectParamsDefaultPlateParam((InstrumentCmdParser.MechAndElectParamsDefaultPlateParams)item, Convert.ToInt32(value));
                    break;
            }
        }

        private string GetErrorMessage(InstrumentCmdEventArgs args)
        {
            return args.IsError || args.IsWarning ? ((BaseInstrument)Instrument).GetErrorMessage(args.CompletionStatusCode, args.IsError, args.IsWarning) : null;
        }

        #endregion
    }
}
