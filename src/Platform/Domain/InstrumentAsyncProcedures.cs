using System.Collections.Generic;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Procedures that the instrument runs over several commands.
    /// </summary>
    public enum InstrumentAsyncProcedures
    {
        DefineLuminometricFilters,
        GasControlParameterUpdate,
        LATModuleCalibration,
        ReadReports
    }

    /// <summary>
    /// A procedure that a host asks the instrument to run.
    /// </summary>
    public interface IInstrumentProcedure
    {
        /// <summary>
        /// The procedure to run.
        /// </summary>
        InstrumentAsyncProcedures Procedure { get; }
    }

    /// <summary>
    /// Reads the reports of the given kinds.
    /// </summary>
    public class GetReportsProcedure : IInstrumentProcedure
    {
        /// <summary>
        /// Initializes a new instance of the GetReportsProcedure class.
        /// </summary>
        /// <param name="reports">Report kinds to read.</param>
        public GetReportsProcedure(IEnumerable<ReportType> reports)
        {
            Reports = reports;
        }

        /// <inheritdoc />
        public InstrumentAsyncProcedures Procedure { get { return InstrumentAsyncProcedures.ReadReports; } }

        /// <summary>
        /// Report kinds to read.
        /// </summary>
        public IEnumerable<ReportType> Reports { get; private set; }
    }
}
