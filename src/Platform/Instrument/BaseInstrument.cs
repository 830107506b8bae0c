using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Platform.Instrument
{
    /// <summary>
    /// An instrument on its device link: identity, configuration, and the notifications the host receives.
    /// </summary>
    public abstract class BaseInstrument : IInstrument
    {
        /// <summary>Configured measurement methods.</summary>
        protected readonly List<MeasureMethod> MethodList = new List<MeasureMethod>();
        /// <summary>Installed filters.</summary>
        protected readonly List<Filter> FilterList = new List<Filter>();
        /// <summary>Dispenser parameters.</summary>
        protected readonly List<DispenserProperties> DispenserList = new List<DispenserProperties>();

        /// <summary>
        /// Creates the instrument on its device link.
        /// </summary>
        /// <param name="communication">Device link.</param>
        /// <param name="log">Log of the host.</param>
        protected BaseInstrument(IInstrumentCommunication communication, ILog log)
        {
            Communication = communication;
            Log = log;
        }

        /// <summary>Raised when a procedure starts.</summary>
        public event EventHandler<ProcedureEventArgs> ProcedureStarted;
        /// <summary>Raised when a procedure ends.</summary>
        public event EventHandler<ProcedureEventArgs> ProcedureDone;
        /// <summary>Raised for the status code of each executed command.</summary>
        public event EventHandler<StatusCodeEventArgs> StatusCodeReceived;

        /// <summary>Device link.</summary>
        protected IInstrumentCommunication Communication { get; }
        /// <summary>Log of the host.</summary>
        protected ILog Log { get; }

        /// <summary>Display name.</summary>
        public string Name { get; protected set; }
        /// <summary>Serial number.</summary>
        public string SerialNumber { get; set; }
        /// <summary>Firmware major version.</summary>
        public int MajorVersion { get; set; }
        /// <summary>Firmware minor version.</summary>
        public int MinorVersion { get; set; }
        /// <summary>Firmware build.</summary>
        public int Build { get; set; }
        /// <summary>Code of the plate tray; 0 for none.</summary>
        public uint PlateTrayCode { get; set; }
        /// <inheritdoc />
        public bool TakingCommands { get; set; }
        /// <inheritdoc />
        public IEnumerable<MeasureMethod> MeasurementMethods => MethodList;
        /// <inheritdoc />
        public IEnumerable<Filter> Filters => FilterList;
        /// <summary>Startup check results by check id.</summary>
        public IDictionary<int, StartupCheckItem> StartupChecks { get; } = new Dictionary<int, StartupCheckItem>();

        /// <summary>
        /// Gets the dispenser parameters.
        /// </summary>
        public IEnumerable<DispenserProperties> GetDispenserParameters() => DispenserList;

        /// <summary>
        /// Removes every startup check result.
        /// </summary>
        public void ClearStartupChecks() => StartupChecks.Clear();

        /// <summary>
        /// Stores the result of a startup check, replacing an earlier one of the same id.
        /// </summary>
        /// <param name="id">Check id.</param>
        /// <param name="status">Result.</param>
        public void AddStartupCheck(int id, CheckStatus status) => StartupChecks[id] = new StartupCheckItem(id, status);

        /// <inheritdoc />
        public void SendCommand(string command)
        {
            Log?.Write(command);
            Communication.SendCommand(command);
        }

        /// <summary>
        /// Reads the next reply line of the instrument.
        /// </summary>
        /// <param name="timeout">How long to wait for a line.</param>
        /// <returns>The line, or <c>null</c> when none came within the time.</returns>
        public string ReadResponse(TimeSpan timeout) => Communication.ReadLine(timeout);

        /// <inheritdoc />
        public void InstrumentAsyncProcedureStart(InstrumentAsyncProcedures procedure)
        {
            ProcedureStarted?.Invoke(this, new ProcedureEventArgs { Procedure = procedure });
        }

        /// <inheritdoc />
        public void InstrumentAsyncProcedureDone(InstrumentAsyncProcedures procedure, bool isError, int completionStatusCode, string errorMessage)
        {
            InstrumentAsyncProcedureDone(procedure, isError, completionStatusCode, errorMessage, null);
        }

        /// <summary>
        /// Tells the host that a procedure has ended, with the report data it has read.
        /// </summary>
        /// <param name="procedure">The procedure.</param>
        /// <param name="isError">The procedure ended with an error.</param>
        /// <param name="completionStatusCode">Status code of its last command.</param>
        /// <param name="errorMessage">Error text.</param>
        /// <param name="reportDatas">Report data read.</param>
        public void InstrumentAsyncProcedureDone(InstrumentAsyncProcedures procedure, bool isError, int completionStatusCode, string errorMessage, IList<ReportData> reportDatas)
        {
            ProcedureDone?.Invoke(this, new ProcedureEventArgs { Procedure = procedure, IsError = isError, CompletionStatusCode = completionStatusCode, ErrorMessage = errorMessage, ReportDatas = reportDatas });
        }

        /// <inheritdoc />
        public void AddInstrumentStatusCode(int statusCode)
        {
            StatusCodeReceived?.Invoke(this, new StatusCodeEventArgs { StatusCode = statusCode });
        }

        /// <summary>
        /// Gets the description of the instrument.
        /// </summary>
        public abstract Domain.Instrument GetInstrument();

        /// <summary>
        /// Gets the text of an error, warning or status code.
        /// </summary>
        /// <param name="errorCode">Code.</param>
        /// <param name="isError">The code is an error.</param>
        /// <param name="isWarning">The code is a warning.</param>
        /// <param name="prefix">Start the text with the instrument.</param>
        public abstract string GetErrorMessage(int errorCode, bool isError, bool isWarning, bool prefix = true);
    }
}
