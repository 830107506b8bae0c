using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Platform.Instrument
{
    /// <summary>
    /// Start or end of a procedure.
    /// </summary>
    public class ProcedureEventArgs : EventArgs
    {
        /// <summary>The procedure.</summary>
        public InstrumentAsyncProcedures Procedure { get; set; }
        /// <summary>The procedure ended with an error.</summary>
        public bool IsError { get; set; }
        /// <summary>Status code of the last command.</summary>
        public int CompletionStatusCode { get; set; }
        /// <summary>Error text.</summary>
        public string ErrorMessage { get; set; }
        /// <summary>Report data that the procedure has read.</summary>
        public IList<ReportData> ReportDatas { get; set; }
    }

    /// <summary>
    /// Status code of an executed command.
    /// </summary>
    public class StatusCodeEventArgs : EventArgs
    {
        /// <summary>Status code.</summary>
        public int StatusCode { get; set; }
    }
}
