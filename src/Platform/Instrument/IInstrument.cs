using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Platform.Instrument
{
    /// <summary>
    /// An instrument as the command mappers and report builders use it.
    /// </summary>
    public interface IInstrument
    {
        /// <summary>True while the instrument takes commands.</summary>
        bool TakingCommands { get; set; }

        /// <summary>Configured measurement methods.</summary>
        IEnumerable<MeasureMethod> MeasurementMethods { get; }

        /// <summary>Installed filters.</summary>
        IEnumerable<Filter> Filters { get; }

        /// <summary>
        /// Sends one command line to the instrument.
        /// </summary>
        /// <param name="command">Command line.</param>
        void SendCommand(string command);

        /// <summary>
        /// Tells the host that a procedure started.
        /// </summary>
        /// <param name="procedure">The procedure.</param>
        void InstrumentAsyncProcedureStart(InstrumentAsyncProcedures procedure);

        /// <summary>
        /// Tells the host that a procedure ended.
        /// </summary>
        /// <param name="procedure">The procedure.</param>
        /// <param name="isError">The procedure ended with an error.</param>
        /// <param name="completionStatusCode">Status code of the last command.</param>
        /// <param name="errorMessage">Error text.</param>
        void InstrumentAsyncProcedureDone(InstrumentAsyncProcedures procedure, bool isError, int completionStatusCode, string errorMessage);

        /// <summary>
        /// Tells the host the status code of an executed command.
        /// </summary>
        /// <param name="statusCode">Status code.</param>
        void AddInstrumentStatusCode(int statusCode);
    }
}
