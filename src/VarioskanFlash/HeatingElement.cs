using System;

namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    /// <summary>
    /// Calibration of one heating element as the instrument reports it.
    /// </summary>
    public class HeatingElement
    {
        /// <summary>Temperature.</summary>
        public int Temperature { get; set; }
        /// <summary>Offset.</summary>
        public int Offset { get; set; }
        /// <summary>Slope.</summary>
        public int Slope { get; set; }
        /// <summary>Slope start.</summary>
        public int SlopeStart { get; set; }
        /// <summary>Last change.</summary>
        public DateTime LastChange { get; set; }
    }
}
