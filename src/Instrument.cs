/*
 * Describes a multimode reader built on the VarioskanFlash instrument base class. The constructor
 * seeds default settings, and the Installed/Detected properties test the configured
 * MeasurementMethods list and the hardware captured during initialize. GetInstrument turns both
 * into a serializable domain instrument: plate loader, dispenser, optics, LAT sub-modules, tips,
 * gas control and extra settings. SetHandshakeDone gathers startup check results, maps each failed
 * run's check ids to localized names and raises the handshake event with the firmware
 * compatibility verdict. GetInstrument reads DetectedHardware and may write
 * IncubatorSetTemperature, so its result depends on whether initialize has run and on earlier
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Domain.Resources;
using Brimerel.MIP.Reader.Alpha.Domain;
using PlatformDomain = Brimerel.MIP.Platform.Domain;
using InstrumentResources = Brimerel.MIP.Reader.Alpha.Instrument.Resources.VarioskanLux_Instrument;

namespace Brimerel.MIP.Reader.Alpha.Instrument
{
    /// <summary>
    /// Alpha multimode reader class
    /// </summary>
    public class Instrument : VarioskanFlash.Instrument.Instrument
    {
        #region Private Data

        /// <summary>
        /// Parsed by MinimumSupportedFWVersion into Version 1.0.25 (major 1, minor 0, build 25),
        /// because Version parsing reads each dotted part as an integer and drops leading zeros.
        /// </summary>
        private const string MINIMUM_SUPPORTED_FW_VERSION = "1.00.25";

        /// <summary>
        /// Created once in the constructor and returned by ReportGenerator. The field holds the
        /// local ReportDataBuilder, but the property exposes it as the VarioskanFlash base builder
        /// type.
        /// </summary>
        private readonly ReportDataBuilder _reportGenerator;

        #endregion

        #region Constructor

        /// <summary>
        ///     Alpha multimode reader class constructor
        /// </summary>
        /// <param name="communication">communication class used to talk to the reader</param>
        /// <param name="log">Log-class to be used</param>
        public Instrument(IInstrumentCommunication communication, ILog log)
            : base(communication, log)
        {
            // Type feeds GetInstrument's InstrumentType and supplies Type.Identifier to
            // GetErrorMessage, so it must be set before either is used.
            Type = InstrumentIdentification.GetInstrumentType(InstrumentIdentification.VARIOSKAN_LUX_ID);
            IsTemperatureLoggingRequired = true;

            // Sixty seconds, written as hours, minutes, seconds, which is the same span as the
            // one-minute GasReportInterval below.
            SetTemperatureInterval = new TimeSpan(0, 0, 60);
            // int.MinValue is the "not set" marker. GetInstrument tests for it to decide whether
            // to fall back to the incubator temperature stored in InstrumentFromDb.
            IncubatorSetTemperature = int.MinValue;
            AutoPrimeSetting = AutoPrimeVolume.AutoPrime;

            // The builder receives this instance so it can read the reader's state. It gets the
            // reference while the constructor is still assigning the properties below.
            _reportGenerator = new ReportDataBuilder(this);

            GasReportInterval = new TimeSpan(0, 1, 0);

            // Gas control starts off with both targets null. GetInstrument converts a null target
            // to int.MinValue only when the module is marked installed.
            IsGasControlModuleInstalled = false;
            GasControlTargetOxygenLevel = null;
            GasControlTargetCarbonDioxideLevel = null;
            // The three serial numbers start empty. Each is copied into its LAT module only when
            // that module is installed, never when it is only detected.
            LATLuminoModuleSerialNumber = string.Empty;
            LATTRFModuleSerialNumber = string.Empty;
            LATAlphaModuleSerialNumber = string.Empty;

            // While DetectedHardware is null, every *Detected property returns false.
            // GetInstrument then relies only on the configured MeasurementMethods.
            DetectedHardware = null;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        ///     Gets the minimum supported firmware version. Firmware version smaller than this
        ///     yield Instrument.Compatibility == NotSupported
        /// </summary>
        public override Version MinimumSupportedFWVersion
        {
            // A new Version is built on every read from the constant. Compatibility compares
            // CurrentFWVersion against it, and firmware below 1.0.25 yields NotSupported.
            get { return new Version(MINIMUM_SUPPORTED_FW_VERSION); }
        }

        /// <summary>
        ///     Checks initializeData against minimum supported version
        /// </summary>
        public override InstrumentCompatibility Compatibility
        {
            // CompareTo on Version also compares the revision part, so "1.00.25" and "1.0.25"
            // parse to the same Version and compare equal; before the firmware version is read,
            // CurrentFWVersion is 0.0.0, giving NotSupported.
            get
            {
                // Compatibility represents feasability with the software, not the feature availability
                return CurrentFWVersion.CompareTo(MinimumSupportedFWVersion) >= 0
                    ? InstrumentCompatibility.Supported
                    : InstrumentCompatibility.NotSupported;
            }
        }

        /// <summary>
        ///     Gets the report data generator object
        /// </summary>
        public override VarioskanFlash.Instrument.ReportDataBuilder ReportGenerator
        {
            // Returns the builder created in the constructor, so every caller shares the same
            // instance.
            get { return _reportGenerator; }
        }

        /// <summary>
        ///     LAT Lumino module serial number
        /// </summary>
        public string LATLuminoModuleSerialNumber { get; set; }
        /// <summary>
        ///     LAT TRF module serial number
        /// </summary>
        public string LATTRFModuleSerialNumber { get; set; }
        /// <summary>
        ///     LAT Alpha module serial number
        /// </summary>
        public string LATAlphaModuleSerialNumber { get; set; }

        /// <summary>
        ///     Is Instrument equipped with gas control
        /// </summary>
        public bool IsGasControlModuleInstalled { get; set; }

        /// <summary>
        ///     Interval between fetching gas log data
        /// </summary>
        public TimeSpan GasReportInterval { get; set; }

        /// <summary>
        ///     Target Gas level for oxygen (O2 used in the doorway injection)
        /// </summary>
        public int? GasControlTargetOxygenLevel { get; set; }

        /// <summary>
        ///     Target Gas level for carbondioxide (CO2 used in the doorway injection)
        /// </summary>
        public int? GasControlTargetCarbonDioxideLevel { get; set; }

        /// <summary>
        ///     Retrieves the detected hardware that has been fetched during initialize
        /// </summary>
        public HardwareInfo DetectedHardware { get; set; }

        /// <summary>
        ///     True if Reader has Lumino Base module installed
        /// </summary>
        public bool IsLuminoBaseModuleInstalled
        {
            // True when any configured measurement method is Luminescence. An empty
            // MeasurementMethods list gives false.
            get { return MeasurementMethods.Any(IsLuminoBaseModuleMeasurement); }
        }

        /// <summary>
        /// Same test as IsLuminoBaseModuleInstalled, but run against the hardware found during
        /// initialize. The null check short-circuits to false before initialize has filled
        /// DetectedHardware.
        /// </summary>
        public bool IsLuminoBaseModuleDetected
        {
            get { return DetectedHardware != null && DetectedHardware.MeasurementMethods.Any(IsLuminoBaseModuleMeasurement); }
        }

        /// <summary>
        ///     True if Reader has Lumino transmission filter
        /// </summary>
        public bool IsTrfModuleInstalled
        {
            // TRF counts as installed when either ProgrammableTimeResolvedFluorescenceFilter7 or
            // Filter2 appears among the configured methods.
            get { return MeasurementMethods.Any(IsTrfModuleMeasurement); }
        }

        /// <summary>
        /// Detected counterpart of IsTrfModuleInstalled. It reads DetectedHardware and is false
        /// while that is null.
        /// </summary>
        public bool IsTrfModuleDetected
        {
            get { return DetectedHardware != null && DetectedHardware.MeasurementMethods.Any(IsTrfModuleMeasurement); }
        }

        /// <summary>
        ///     True if Reader has Alpha LAT
        /// </summary>
        public bool IsAlphaModuleInstalled
        {
            // True when any configured method is Alpha.
            get { return MeasurementMethods.Any(IsAlphaModuleMeasurement); }
        }

        /// <summary>
        /// Detected counterpart of IsAlphaModuleInstalled, false until DetectedHardware is set.
        /// </summary>
        public bool IsAlphaModuleDetected
        {
            get { return DetectedHardware != null && DetectedHardware.MeasurementMethods.Any(IsAlphaModuleMeasurement); }
        }

        /// <summary>
        ///     True if Reader has Lumino Bottom Optics (LAT measurements are buttom reads)
        /// </summary>
        private bool IsBottomOpticsModuleInstalled
        {
            // True when the configured methods include BottomFluorescence, Transmission or
            // ExtraLayerOptics. It has no Detected counterpart, so bottom optics come only from
            // configuration.
            get { return MeasurementMethods.Any(IsBottomOpticsModuleMeasurement); }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns the instrument description object.
        /// Used when the Instrument is first added to the Protocol.
        /// </summary>
        /// <returns>
        /// A serializable domain instrument object.
        /// </returns>
        public override PlatformDomain.Instrument GetInstrument()
        {
            // Each call creates fresh Guids for the instrument and every module, so two calls
            // never produce matching ids. Convert.ToInt16 throws if a version part falls outside
            // the Int16 range.
            var instrument = new PlatformDomain.Instrument() { 
                Id = Guid.NewGuid(), 
                InstrumentType = Type,
                SerialNumber = SerialNumber, 
                AutoPrimeSetting = AutoPrimeSetting, 
                MajorVersion = Convert.ToInt16(MajorVersion), 
                MinorVersion = Convert.ToInt16(MinorVersion), 
                Build = Convert.ToInt16(Build) };

            // Plate loader cassette
            var plateLoaderModule = new InstrumentModule { Id = Guid.NewGuid(), InstrumentModuleType = InstrumentModuleType.PlateLoader };
            // A tray code of 0 leaves the plate loader without an adapter. Any other code becomes
            // the adapter number, so code 3 gives PlateAdapter.Number 3.
            if (PlateTrayCode != 0)
            {
                plateLoaderModule.PlateAdapter = new PlateAdapter { Number = (int)PlateTrayCode };
            }
            // The plate loader is always added first and the dispenser module second, ahead of the
            // optics.
            instrument.InstrumentModules.Add(plateLoaderModule);

            // Dispenser module
            instrument.InstrumentModules.Add(new InstrumentModule
            {
                Id = Guid.NewGuid(),
                InstrumentModuleType = InstrumentModuleType.Dispenser
            });

            // Incubator module
            if (IncubatorSetTemperature == int.MinValue && InstrumentFromDb != null && InstrumentFromDb.IncubatorSetTemperature != int.MinValue)
            {
                // Set temperature not set before initialize -> get value from DB
                instrument.IncubatorSetTemperature = InstrumentFromDb.IncubatorSetTemperature;
                // The value is also written back to the reader. A later call finds
                // IncubatorSetTemperature already set and takes the else branch; for example, a
                // reader value of MinValue and a stored value of 37 make both 37.
                IncubatorSetTemperature = InstrumentFromDb.IncubatorSetTemperature;
            }
            else
            {
                // Reached when the reader already has a value, when there is no stored instrument,
                // or when the stored value is also MinValue. In the last two cases the MinValue
                // marker is passed on unchanged.
                instrument.IncubatorSetTemperature = IncubatorSetTemperature;
            }

            // Optical module
            var opticUnitModule = new InstrumentModule
            {
                Id = Guid.NewGuid(),
                InstrumentModuleType = InstrumentModuleType.OpticUnitModule,
                Name = Platform_Domain.InstrumentModule_TopOptics,
                MeasurementTechnologyTypes =
                    MeasurementTechnologyTypes.PlateParameterUltravioletI | MeasurementTechnologyTypes.PlateParameterFluorescenceI | MeasurementTechnologyTypes.PlateParameterVisibleII,
                MeasurementMethods = PlatformDomain.MeasurementMethods.FluorescenceIntensity | PlatformDomain.MeasurementMethods.UltravioletAbsorbance
            };

            // LUMINO module
            if (IsLuminoBaseModuleInstalled)
            {
                // Luminescence is added to the top optics only when Luminescence is configured. A
                // list holding Filter2 but not Luminescence therefore adds no luminescence or TRF
                // flags here.
                opticUnitModule.MeasurementTechnologyTypes |= MeasurementTechnologyTypes.PlateParameterLuminescence;
                opticUnitModule.MeasurementMethods |= PlatformDomain.MeasurementMethods.Luminescence;

                if (IsTrfModuleInstalled)
                {
                    opticUnitModule.MeasurementTechnologyTypes |= MeasurementTechnologyTypes.PlateParameterTimeResolvedFluorU |
                                                                  MeasurementTechnologyTypes.PlateParameterTimeResolvedFluorV;
                    // Top optics gain TRF filters 2 and 3; bottom optics below use 5 and 6, and
                    // the LAT TRF sub-module uses 7.
                    opticUnitModule.MeasurementMethods |= PlatformDomain.MeasurementMethods.ProgrammableTimeResolvedFluorescenceFilter2 |
                                                          PlatformDomain.MeasurementMethods.ProgrammableTimeResolvedFluorescenceFilter3;
                }
            }
            instrument.InstrumentModules.Add(opticUnitModule);

            // Bottom optics module
            if (IsBottomOpticsModuleInstalled)
            {
                // Bottom optics share the OpticUnitModule type with the top optics and are told
                // apart only by Name.
                var bottomOpticsModule = new InstrumentModule
                {
                    Id = Guid.NewGuid(),
                    InstrumentModuleType = InstrumentModuleType.OpticUnitModule,
                    Name = Platform_Domain.InstrumentModule_BottomOptics,
                    MeasurementTechnologyTypes = MeasurementTechnologyTypes.PlateParameterFluorescenceI | MeasurementTechnologyTypes.PlateParameterVisibleII,
                    MeasurementMethods = PlatformDomain.MeasurementMethods.BottomFluorescence
                };

                // Bottom TRF capability needs both the Lumino base and TRF configured, mirroring
                // the nesting used for the top optics.
                if (IsLuminoBaseModuleInstalled && IsTrfModuleInstalled)
                {
                    bottomOpticsModule.MeasurementTechnologyTypes |= MeasurementTechnologyTypes.PlateParameterTimeResolvedFluorU | MeasurementTechnologyTypes.PlateParameterTimeResolvedFluorV;
                    bottomOpticsModule.MeasurementMethods |= PlatformDomain.MeasurementMethods.ProgrammableTimeResolvedFluorescenceFilter5 | PlatformDomain.MeasurementMethods.ProgrammableTimeResolvedFluorescenceFilter6;
                }

                instrument.InstrumentModules.Add(bottomOpticsModule);
            }

            // If Lumino Lab Automation Transporter connected then create out module with submodules
            if (IsLuminoBaseModuleInstalled || IsLuminoBaseModuleDetected)
            {
                // The LAT module is created when the Lumino base is configured or only detected.
                // For example, a configured list without Luminescence but detected hardware with
                // it still gives the module, marked detection-only.
                var latOutModule = new InstrumentModule
                {
                    Id = Guid.NewGuid(),
                    InstrumentModuleType = InstrumentModuleType.OpticUnitModule,
                    Name = Platform_Domain.InstrumentModule_LAT,
                    MeasurementTechnologyTypes = MeasurementTechnologyTypes.PlateParameterLmDetectorDetect,
                    MeasurementMethods = PlatformDomain.MeasurementMethods.LmDetectorDetect,
                };

                if (IsLuminoBaseModuleInstalled)
                {
                    latOutModule.SerialNumber = LATLuminoModuleSerialNumber;
                    // Serial number and calibration date are filled only for a configured module.
                    // A detected-only module keeps its defaults and gets IsFromDetectionOnly
                    // instead.
                    latOutModule.CalibrationDate = LuminoModuleCalibrationDate;
                }
                else
                {
                    latOutModule.IsFromDetectionOnly = true;
                }

                // The TRF sub-module follows the same rule as its parent: it is created if TRF is
                // configured or detected, and gets a serial number only when configured.
                if (IsTrfModuleInstalled || IsTrfModuleDetected)
                {
                    var trfModule = new InstrumentModule
                    {
                        Id = Guid.NewGuid(),
                        InstrumentModuleType = InstrumentModuleType.OpticUnitModule,
                        Name = Platform_Domain.InstrumentModule_TrfModule,
                        MeasurementTechnologyTypes = MeasurementTechnologyTypes.PlateParameterTimeResolvedFluorX | MeasurementTechnologyTypes.PlateParameterTimeResolvedFluorY,
                        MeasurementMethods = PlatformDomain.MeasurementMethods.ProgrammableTimeResolvedFluorescenceFilter7
                    };
                    if (IsTrfModuleInstalled)
                    {
                        trfModule.SerialNumber = LATTRFModuleSerialNumber;
                    }
                    else
                    {
                        trfModule.IsFromDetectionOnly = true;
                    }

                    // TRF and Alpha are nested inside the LAT module rather than added to the
                    // instrument's top-level list.
                    latOutModule.InstrumentModules.Add(trfModule);
                }

                // The Alpha sub-module is built the same way: it is present if configured or
                // detected, and carries LATAlphaModuleSerialNumber only when configured.
                if (IsAlphaModuleInstalled || IsAlphaModuleDetected)
                {
                    var alphaModule = new InstrumentModule
                    {
                        Id = Guid.NewGuid(),
                        InstrumentModuleType = InstrumentModuleType.OpticUnitModule,
                        Name = Platform_Domain.InstrumentModule_AlphaModule,
                        MeasurementTechnologyTypes = MeasurementTechnologyTypes.PlateParameterAlphaMethod,
                        MeasurementMethods = PlatformDomain.MeasurementMethods.Alpha
                    };

                    if (IsAlphaModuleInstalled)
                    {
                        alphaModule.SerialNumber = LATAlphaModuleSerialNumber;
                    }
                    else
                    {
                        alphaModule.IsFromDetectionOnly = true;
                    }

                    latOutModule.InstrumentModules.Add(alphaModule);
                }

                // The wheel always reports eight slots and a round shape, whatever the number of
                // entries in Filters.
                var filterWheelModule = new FilterContainer { Id = Guid.NewGuid(), Type = FilterContainerType.FilterWheel, Shape = FilterContainerShape.Round, NumSlots = 8 };
                // Each filter is copied field by field with a new Id. An empty Filters list leaves
                // the wheel with no filters.
                foreach (var filter in Filters)
                {
                    var newFilter = new PlatformDomain.Filter
                    {
                        Id = Guid.NewGuid(),
                        Position = filter.Position,
                        Wavelength = filter.Wavelength,
                        Bandwidth = filter.Bandwidth,
                        Name = filter.Name,
                        InstallationDate = filter.InstallationDate
                    };
                    filterWheelModule.Filters.Add(newFilter);
                }
                latOutModule.FilterContainers.Add(filterWheelModule);

                // The LAT module is added after the optics and before the tip modules, so the
                // order of the top-level list is fixed by this method.
                instrument.InstrumentModules.Add(latOutModule);
            }

            // Dispense tip information
            foreach (var dispenserProperties in DispenserParameters)
            {
                // add tip module
                instrument.InstrumentModules.Add(new InstrumentModule
                {
                    Id = Guid.NewGuid(),
                    InstrumentModuleType = InstrumentModuleType.Tip,
                    Dispenser = dispenserProperties.Dispenser,
                    Slope = dispenserProperties.Slope,
                    StartSpeed = dispenserProperties.StartSpeed,
                    TopSpeed = dispenserProperties.TopSpeed,
                    AspirateSpeed = dispenserProperties.AspirateSpeed,
                    CutOffSpeed = dispenserProperties.CutOffSpeed,
                    SyringeSize = dispenserProperties.SyringeSize,
                    TipType = dispenserProperties.TipType,
                    TipPosition = dispenserProperties.TipPosition,
                    PullBackVolume = dispenserProperties.PullBackVolume,
                    WhenSet = dispenserProperties.WhenSet
                });
            }

            //Gas control
            if (IsGasControlModuleInstalled)
            {
                // The gas control module carries no settings. Its target levels travel in the
                // extra settings built below.
                instrument.InstrumentModules.Add(new InstrumentModule
                {
                    Id = Guid.NewGuid(),
                    InstrumentModuleType = InstrumentModuleType.GasControl,
                });
            }

            //ExtraSettings
            var extraSettings = new ExtraInstrumentSettings();
            // Lumino extra settings are written only when the base is configured, and each
            // optional value is copied only if it has a value. Unset values leave the
            // ExtraInstrumentSettings defaults.
            if (IsLuminoBaseModuleInstalled)
            {
                if (LuminoScalingFactor.HasValue || LumiSensOffsetCalibrationDate.HasValue)
                {
                    if (LuminoScalingFactor.HasValue)
                    {
                        extraSettings.LuminoScalingFactory = LuminoScalingFactor.Value;
                    }

                    if (LumiSensOffsetCalibrationDate.HasValue)
                    {
                        extraSettings.LuminoAlignmentDate = LumiSensOffsetCalibrationDate.Value;
                    }
                }
            }

            if (IsGasControlModuleInstalled)
            {
                if (GasControlTargetOxygenLevel != null)
                {
                    extraSettings.GasControlOxygenLevel = GasControlTargetOxygenLevel.Value;
                }
                else
                {
                    // A null target becomes int.MinValue, the same "not set" marker used for the
                    // incubator temperature.
                    extraSettings.GasControlOxygenLevel = int.MinValue;
                }

                if (GasControlTargetCarbonDioxideLevel != null)
                {
                    extraSettings.GasControlCarbonDioxideLevel = GasControlTargetCarbonDioxideLevel.Value;
                }
                else
                {
                    // Same sentinel for a missing carbon dioxide target.
                    extraSettings.GasControlCarbonDioxideLevel = int.MinValue;
                }
                
            }
            
            // The installed flag is always written, even when false. The level fields are written
            // only inside the installed branch.
            extraSettings.IsGasControlModuleInstalled = IsGasControlModuleInstalled;

            // Extra settings are applied last, after every module has been added, and then the
            // instrument is returned.
            instrument.UpdateExtraSettings(extraSettings);

            return instrument;
        }

        /// <summary>
        /// Handle handshake done event
        /// </summary>
        /// <param name="success">is instrument communication operational</param>
        /// <param name="hasError">has instrument unacknowledged error</param>
        /// <param name="errorCode">The error code</param>
        /// <param name="errorMessage">Error message</param>
        public override void SetHandshakeDone(bool success = true, bool hasError = false, int errorCode = 0, string errorMessage = null)
        {
            // TakingCommands mirrors the success argument before the startup checks are inspected.
            TakingCommands = success;
            bool startupSuccess = true;
            
            // A single Failed status marks the whole startup as failed and ends the scan. An empty
            // StartupChecks collection leaves startupSuccess true.
            foreach (var startupCheck in StartupChecks.Values)
            {
                if (startupCheck.Status == CheckStatus.Failed)
                {
                    startupSuccess = false;
                    break;
                }
            }

            // The list stays null when every check passed, so the event receives null rather than
            // an empty list.
            IList<StartupCheckItem> reportedChecks = null;
            if (!startupSuccess)
            {
                reportedChecks = new List<StartupCheckItem>();
                foreach (var startupCheck in StartupChecks)
                {
                    // The list carries every check's status, not just the failed ones, so
                    // listeners see the full picture once anything fails.
                    var reportedCheck = new StartupCheckItem(startupCheck.Key, startupCheck.Value.Status);
                    var description = GetLocalizedStartupStatusItemName(startupCheck.Key);

                    // The 'empty' check shouldn't be reported incase of failure
                    if (startupCheck.Key == 0)
                    {
                        // Check id 0 is left out of the reported list.
                        continue;
                    }
                    reportedCheck.Description = description;
                    reportedChecks.Add(reportedCheck);
                }
            }
            
            // Compatibility is evaluated here, so the verdict reflects CurrentFWVersion as it
            // stands at handshake time.
            FireHandshakeDoneEvent(success, hasError, errorCode, errorMessage, startupSuccess, Compatibility, reportedChecks);
        }

        /// <summary>
        /// Get parsed instrument error message
        /// </summary>
        /// <param name="errorCode">error code</param>
        /// <param name="isError">is error</param>
        /// <param name="isWarning">is warning</param>
        /// <param name="prefix">include prefix</param>
        /// <returns>Parsed error message</returns>
        public override string GetErrorMessage(int errorCode, bool isError, bool isWarning, bool prefix = true)
        {
            // A new ErrorProvider is built per call. The message is tagged with this reader's type
            // identifier and serial number, and the last argument is passed as an empty string.
            var errorProvider = new ErrorProvider();
            return errorProvider.GetErrorMessage(errorCode, isError, isWarning, Type.Identifier, SerialNumber, prefix, "");
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This and the predicates below are passed to Any by the Installed and Detected
        /// properties. Each tests one measurement method.
        /// </summary>
        private static bool IsLuminoBaseModuleMeasurement(MeasureMethod method)
        {
            if (method == MeasureMethod.Luminescence)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Either of two TRF methods counts, so the TRF module is reported when a reader lists only
        /// Filter2 or only Filter7.
        /// </summary>
        private static bool IsTrfModuleMeasurement(MeasureMethod method)
        {
            if (method == MeasureMethod.ProgrammableTimeResolvedFluorescenceFilter7 ||
                method == MeasureMethod.ProgrammableTimeResolvedFluorescenceFilter2)
            {
                return true;
            }

            return false;
        }

        private static bool IsAlphaModuleMeasurement(MeasureMethod method)
        {
            if (method == MeasureMethod.Alpha)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Three different methods all count as bottom optics.
        /// </summary>
        private static bool IsBottomOpticsModuleMeasurement(MeasureMethod method)
        {
            if (method == MeasureMethod.BottomFluorescence ||
                method == MeasureMethod.Transmission ||
                method == MeasureMethod.ExtraLayerOptics)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ids 0 through 35 map to their own resource strings. Any other id, such as 40, is
        /// formatted into StartupStatus_UnknownItem, so a new check id still gets a description.
        /// </summary>
        private static string GetLocalizedStartupStatusItemName(int itemId)
        {
            switch (itemId)
            {
                case 0:
                    return InstrumentResources.StartupStatus_Item_0;
                case 1:
                    return InstrumentResources.StartupStatus_Item_1;
                case 2:
                    return InstrumentResources.StartupStatus_Item_2;
                case 3:
                    return InstrumentResources.StartupStatus_Item_3;
                case 4:
                    return InstrumentResources.StartupStatus_Item_4;
                case 5:
                    return InstrumentResources.StartupStatus_Item_5;
                case 6:
                    return InstrumentResources.StartupStatus_Item_6;
                case 7:
                    return InstrumentResources.StartupStatus_Item_7;
                case 8:
                    return InstrumentResources.StartupStatus_Item_8;
                case 9:
                    return InstrumentResources.StartupStatus_Item_9;
                case 10:
                    return InstrumentResources.StartupStatus_Item_10;
                case 11:
                    return InstrumentResources.StartupStatus_Item_11;
                case 12:
                    return InstrumentResources.StartupStatus_Item_12;
                case 13:
                    return InstrumentResources.StartupStatus_Item_13;
                case 14:
                    return InstrumentResources.StartupStatus_Item_14;
                case 15:
                    return InstrumentResources.StartupStatus_Item_15;
                case 16:
                    return InstrumentResources.StartupStatus_Item_16;
                case 17:
                    return InstrumentResources.StartupStatus_Item_17;
                case 18:
                    return InstrumentResources.StartupStatus_Item_18;
                case 19:
                    return InstrumentResources.StartupStatus_Item_19;
                case 20:
                    return InstrumentResources.StartupStatus_Item_20;
                case 21:
                    return InstrumentResources.StartupStatus_Item_21;
                case 22:
                    return InstrumentResources.StartupStatus_Item_22;
                case 23:
                    return InstrumentResources.StartupStatus_Item_23;
                case 24:
                    return InstrumentResources.StartupStatus_Item_24;
                case 25:
                    return InstrumentResources.StartupStatus_Item_25;
                case 26:
                    return InstrumentResources.StartupStatus_Item_26;
                case 27:
                    return InstrumentResources.StartupStatus_Item_27;
                case 28:
                    return InstrumentResources.StartupStatus_Item_28;
                case 29:
                    return InstrumentResources.StartupStatus_Item_29;
                case 30:
                    return InstrumentResources.StartupStatus_Item_30;
                case 31:
                    return InstrumentResources.StartupStatus_Item_31;
                case 32:
                    return InstrumentResources.StartupStatus_Item_32;
                case 33:
                    return InstrumentResources.StartupStatus_Item_33;
                case 34:
                    return InstrumentResources.StartupStatus_Item_34;
                case 35:
                    return InstrumentResources.StartupStatus_Item_35;
                default:
                    // The default branch also covers negative ids, which are passed through as the
                    // format argument unchanged.
                    return string.Format(InstrumentResources.StartupStatus_UnknownItem, itemId);
            }
        }

        #endregion
    }
}
