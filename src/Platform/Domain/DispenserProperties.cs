using System;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Parameters of one dispenser as the instrument reports them.
    /// </summary>
    public class DispenserProperties
    {
        /// <summary>Dispenser number.</summary>
        public int Dispenser { get; set; }
        /// <summary>Slope.</summary>
        public int Slope { get; set; }
        /// <summary>Start speed.</summary>
        public int StartSpeed { get; set; }
        /// <summary>Top dispensing speed.</summary>
        public int TopSpeed { get; set; }
        /// <summary>Aspirate speed.</summary>
        public int AspirateSpeed { get; set; }
        /// <summary>Cut-off speed.</summary>
        public int CutOffSpeed { get; set; }
        /// <summary>Syringe size.</summary>
        public int SyringeSize { get; set; }
        /// <summary>Tip type.</summary>
        public int TipType { get; set; }
        /// <summary>Tip position.</summary>
        public int TipPosition { get; set; }
        /// <summary>Pull-back volume.</summary>
        public int PullBackVolume { get; set; }
        /// <summary>When the parameters were set.</summary>
        public DateTime WhenSet { get; set; }
    }
}
