using System;
using System.Collections.Generic;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Description of an instrument: identity, firmware version, settings and its module tree.
    /// </summary>
    public class Instrument
    {
        /// <summary>Id of the description.</summary>
        public Guid Id { get; set; }
        /// <summary>Kind of the instrument.</summary>
        public InstrumentType InstrumentType { get; set; }
        /// <summary>Serial number.</summary>
        public string SerialNumber { get; set; }
        /// <summary>Priming of the dispensers.</summary>
        public AutoPrimeVolume AutoPrimeSetting { get; set; }
        /// <summary>Firmware major version.</summary>
        public short MajorVersion { get; set; }
        /// <summary>Firmware minor version.</summary>
        public short MinorVersion { get; set; }
        /// <summary>Firmware build.</summary>
        public short Build { get; set; }
        /// <summary>Incubator set temperature in tenths of a degree; int.MinValue when none is set.</summary>
        public int IncubatorSetTemperature { get; set; } = int.MinValue;
        /// <summary>Top-level modules.</summary>
        public ICollection<InstrumentModule> InstrumentModules { get; } = new List<InstrumentModule>();
        /// <summary>Settings that the module tree does not hold.</summary>
        public ExtraInstrumentSettings ExtraSettings { get; private set; }

        /// <summary>
        /// Replaces the extra settings.
        /// </summary>
        /// <param name="settings">New settings.</param>
        public void UpdateExtraSettings(ExtraInstrumentSettings settings)
        {
            ExtraSettings = settings;
        }
    }
}
