using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    /// <summary>
    /// Result of the handshake with the instrument.
    /// </summary>
    public class HandshakeDoneEventArgs : EventArgs
    {
        /// <summary>The instrument communicates.</summary>
        public bool Success { get; set; }
        /// <summary>The instrument has an unacknowledged error.</summary>
        public bool HasError { get; set; }
        /// <summary>Error code.</summary>
        public int ErrorCode { get; set; }
        /// <summary>Error text.</summary>
        public string ErrorMessage { get; set; }
        /// <summary>Every startup check passed.</summary>
        public bool StartupSuccess { get; set; }
        /// <summary>Whether the software supports the firmware.</summary>
        public InstrumentCompatibility Compatibility { get; set; }
        /// <summary>The startup checks to report; null when every check passed.</summary>
        public IList<StartupCheckItem> StartupChecks { get; set; }
    }
}
