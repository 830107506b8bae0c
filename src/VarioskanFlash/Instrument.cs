using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using PlatformDomain = Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    /// <summary>
    /// A reader of this family: its settings, firmware version, report data and handshake result.
    /// </summary>
    public abstract class Instrument : BaseInstrument
    {
        private InstrumentType _type;

        /// <summary>
        /// Creates the reader on its device link.
        /// </summary>
        /// <param name="communication">Device link.</param>
        /// <param name="log">Log of the host.</param>
        protected Instrument(IInstrumentCommunication communication, ILog log)
            : base(communication, log)
        {
        }

        /// <summary>Raised when the handshake is done.</summary>
        public event EventHandler<HandshakeDoneEventArgs> HandshakeDone;

        /// <summary>Kind of the reader; sets its name.</summary>
        public InstrumentType Type
        {
            get { return _type; }
            set { _type = value; Name = value.Name; }
        }

        /// <summary>True when the host logs the temperature.</summary>
        public bool IsTemperatureLoggingRequired { get; set; }
        /// <summary>Interval of the temperature reports.</summary>
        public TimeSpan SetTemperatureInterval { get; set; }
        /// <summary>Incubator set temperature in tenths of a degree; int.MinValue when none is set.</summary>
        public int IncubatorSetTemperature { get; set; }
        /// <summary>Priming of the dispensers.</summary>
        public AutoPrimeVolume AutoPrimeSetting { get; set; }
        /// <summary>Firmware version from the version parts.</summary>
        public Version CurrentFWVersion => new Version(MajorVersion, MinorVersion, Build);
        /// <summary>Stored description of the reader.</summary>
        public PlatformDomain.Instrument InstrumentFromDb { get; set; }
        /// <summary>Calibration date of the Lumino module.</summary>
        public DateTime LuminoModuleCalibrationDate { get; set; }
        /// <summary>Dispenser parameters.</summary>
        public IEnumerable<DispenserProperties> DispenserParameters => DispenserList;
        /// <summary>Result scaling factor of the Lumino module; null when not read.</summary>
        public double? LuminoScalingFactor { get; set; }
        /// <summary>Date of the LumiSens offset calibration; null when not read.</summary>
        public DateTime? LumiSensOffsetCalibrationDate { get; set; }
        /// <summary>Lowest firmware version that the software supports.</summary>
        public abstract Version MinimumSupportedFWVersion { get; }
        /// <summary>Whether the software supports the firmware.</summary>
        public abstract InstrumentCompatibility Compatibility { get; }
        /// <summary>Builder of the report data.</summary>
        public abstract ReportDataBuilder ReportGenerator { get; }

        /// <summary>
        /// Ends the handshake and tells the host its result.
        /// </summary>
        /// <param name="success">The instrument communicates.</param>
        /// <param name="hasError">The instrument has an unacknowledged error.</param>
        /// <param name="errorCode">Error code.</param>
        /// <param name="errorMessage">Error text.</param>
        public abstract void SetHandshakeDone(bool success = true, bool hasError = false, int errorCode = 0, string errorMessage = null);

        /// <summary>
        /// Raises <see cref="HandshakeDone"/>.
        /// </summary>
        protected void FireHandshakeDoneEvent(bool success, bool hasError, int errorCode, string errorMessage, bool startupSuccess, InstrumentCompatibility compatibility, IList<StartupCheckItem> startupChecks)
        {
            HandshakeDone?.Invoke(this, new HandshakeDoneEventArgs
            {
                Success = success, HasError = hasError, ErrorCode = errorCode, ErrorMessage = errorMessage,
                StartupSuccess = startupSuccess, Compatibility = compatibility, StartupChecks = startupChecks
            });
        }

        /// <summary>Removes every measurement method.</summary>
        public void ClearMeasurementMethods() => MethodList.Clear();

        /// <summary>Adds measurement methods.</summary>
        public void AddMeasurementMethods(IEnumerable<MeasureMethod> methods) => MethodList.AddRange(methods);

        /// <summary>Removes every dispenser.</summary>
        public void ClearDispensers() => DispenserList.Clear();

        /// <summary>Adds the parameters of a dispenser.</summary>
        public void AddDispenser(DispenserProperties dispenser) => DispenserList.Add(dispenser);

        /// <summary>Removes every filter.</summary>
        public void ClearFilters() => FilterList.Clear();

        /// <summary>
        /// Adds a filter.
        /// </summary>
        /// <param name="position">Slot position.</param>
        /// <param name="name">Name.</param>
        /// <param name="wavelength">Wavelength in nm.</param>
        /// <param name="bandwidth">Bandwidth in nm.</param>
        /// <param name="installationDate">Installation date.</param>
        public void AddFilter(int position, string name, int wavelength, int bandwidth, DateTime installationDate)
        {
            FilterList.Add(new Filter { Position = position, Name = name, Wavelength = wavelength, Bandwidth = bandwidth, InstallationDate = installationDate });
        }
    }
}
