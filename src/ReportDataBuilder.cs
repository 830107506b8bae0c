/*
 * Gathers diagnostic values read from an instrument into private stores and turns them, together
 * with values kept by the base builder, into ReportData sections for one report type at a time.
 * Callers fill the stores through the Add methods and empty them through the Clear methods or
 * ClearAllReportData. They then call BuildData, which reads the stores, the base builder's
 * collections and the module flags on AlphaInstrument. BuildData builds the Preface, General,
 * ActualMotorPosSteps, MeasurementParams, Graphics and MechanicalElectronicsParams reports here.
 * Graphics starts from the base result and appends to it, and every other type comes straight from
 * the base. Startup check indices are turned into localized names through a fixed static map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Alpha.Instrument.Resources;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument.Resources;
using static Brimerel.MIP.Reader.VarioskanFlash.Instrument.InstrumentCmdParser;
using BaseReportDataBuilder = Brimerel.MIP.Reader.VarioskanFlash.Instrument.ReportDataBuilder;
using VarioCmdParser = Brimerel.MIP.Reader.VarioskanFlash.Instrument.InstrumentCmdParser;

namespace Brimerel.MIP.Reader.Alpha.Instrument
{
    /// <summary>
    /// Extends the base report builder with extra stores and its own layouts for several report
    /// types. Values reach a report only if they were added before BuildData runs, and they stay
    /// until one of the Clear methods removes them.
    /// </summary>
    public class ReportDataBuilder : BaseReportDataBuilder
    {
        #region Member

        /// <summary>
        /// Keyed by submodule number. BuildData gives keys 1 to 4 a label. It reads element 0 of
        /// the list into the software version column and element 1 into the serial number column.
        /// </summary>
        private readonly Dictionary<uint, List<string>> _subModuleInfo = new Dictionary<uint, List<string>>();
        /// <summary>
        /// Two values per key, shown in the AD converter table after the key itself. The key is
        /// printed as a plain number and also becomes the row id, so it must fit in a short.
        /// </summary>
        private readonly Dictionary<uint, Tuple<long, long>> _measurementParamsADConverter = new Dictionary<uint, Tuple<long,long>>();
        /// <summary>
        /// Per channel, holds (noise, offset) in that order. BuildData writes Item1 under the noise
        /// header and Item2 under the offset header.
        /// </summary>
        private readonly Dictionary<InstrumentCmdParser.MeasurementParamsADConverterSDmV, Tuple<float, float>> _measurementParamsADConverterSDmV = new Dictionary<InstrumentCmdParser.MeasurementParamsADConverterSDmV, Tuple<float, float>>();
        /// <summary>
        /// Each list's values fill the table columns in list order after the type column. There are
        /// eight value headers, so a list whose length differs from eight leaves cells empty or
        /// runs past the last header.
        /// </summary>
        private readonly Dictionary<InstrumentCmdParser.GasControlModuleTypes, List<int>> _gasControlParameters = new Dictionary<InstrumentCmdParser.GasControlModuleTypes, List<int>>();
        /// <summary>
        /// Kept as a list, so duplicates stay and insertion order is the order in which the points
        /// are plotted: Item1 on the X axis, Item2 on the Y axis.
        /// </summary>
        private readonly List<Tuple<uint, float>> _refChannelPhotodiodeRelativeSpec = new List<Tuple<uint, float>>();
        /// <summary>
        /// One point list per gain table. AddPmtLinearityCorrectionTable creates each list on first
        /// use, so a key is present only if it holds at least one point.
        /// </summary>
        private readonly Dictionary<InstrumentCmdParser.ExpandedDynamicRangePMTVoltages, List<Tuple<uint, float>>> _pmtLinearityCorrectionTables = new Dictionary<InstrumentCmdParser.ExpandedDynamicRangePMTVoltages, List<Tuple<uint, float>>>();
        /// <summary>
        /// One correction value per channel. In the report, the two LAT channels are shown only
        /// when the lumino base module is installed.
        /// </summary>
        private readonly Dictionary<InstrumentCmdParser.FlashDarkCorrections, long> _flashDarkCorrections = new Dictionary<InstrumentCmdParser.FlashDarkCorrections, long>();
        /// <summary>
        /// Keyed by insertion index (0, 1, 2, …). The value holds channel name, gain and result,
        /// and the key becomes the table row id.
        /// </summary>
        private readonly Dictionary<int, Tuple<string, uint, long>> _lastEightADConversions = new Dictionary<int, Tuple<string, uint, long>>();
        /// <summary>
        /// Maps startup check indices 0 to 35 to localized names for GetLocalizedStartupCheckName.
        /// The strings are evaluated once, when this static field is initialized, and later lookups
        /// return those stored values.
        /// </summary>
        private static readonly Dictionary<int, string> StartUpItemMap = new Dictionary<int, string>
        {
            {0, VarioskanLux_Instrument.StartupStatus_Item_0},
            {1, VarioskanLux_Instrument.StartupStatus_Item_1},
            {2, VarioskanLux_Instrument.StartupStatus_Item_2},
            {3, VarioskanLux_Instrument.StartupStatus_Item_3},
            {4, VarioskanLux_Instrument.StartupStatus_Item_4},
            {5, VarioskanLux_Instrument.StartupStatus_Item_5},
            {6, VarioskanLux_Instrument.StartupStatus_Item_6},
            {7, VarioskanLux_Instrument.StartupStatus_Item_7},
            {8, VarioskanLux_Instrument.StartupStatus_Item_8},
            {9, VarioskanLux_Instrument.StartupStatus_Item_9},
            {10, VarioskanLux_Instrument.StartupStatus_Item_10},
            {11, VarioskanLux_Instrument.StartupStatus_Item_11},
            {12, VarioskanLux_Instrument.StartupStatus_Item_12},
            {13, VarioskanLux_Instrument.StartupStatus_Item_13},
            {14, VarioskanLux_Instrument.StartupStatus_Item_14},
            {15, VarioskanLux_Instrument.StartupStatus_Item_15},
            {16, VarioskanLux_Instrument.StartupStatus_Item_16},
            {17, VarioskanLux_Instrument.StartupStatus_Item_17},
            {18, VarioskanLux_Instrument.StartupStatus_Item_18},
            {19, VarioskanLux_Instrument.StartupStatus_Item_19},
            {20, VarioskanLux_Instrument.StartupStatus_Item_20},
            {21, VarioskanLux_Instrument.StartupStatus_Item_21},
            {22, VarioskanLux_Instrument.StartupStatus_Item_22},
            {23, VarioskanLux_Instrument.StartupStatus_Item_23},
            {24, VarioskanLux_Instrument.StartupStatus_Item_24},
            {25, VarioskanLux_Instrument.StartupStatus_Item_25},
            {26, VarioskanLux_Instrument.StartupStatus_Item_26},
            {27, VarioskanLux_Instrument.StartupStatus_Item_27},
            {28, VarioskanLux_Instrument.StartupStatus_Item_28},
            {29, VarioskanLux_Instrument.StartupStatus_Item_29},
            {30, VarioskanLux_Instrument.StartupStatus_Item_30},
            {31, VarioskanLux_Instrument.StartupStatus_Item_31},
            {32, VarioskanLux_Instrument.StartupStatus_Item_32},
            {33, VarioskanLux_Instrument.StartupStatus_Item_33},
            {34, VarioskanLux_Instrument.StartupStatus_Item_34},
            {35, VarioskanLux_Instrument.StartupStatus_Item_35},
        };
        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Hands the instrument to the base builder and also keeps it in AlphaInstrument. BuildData
        /// reads the module flags, serial numbers, gas targets and dispenser parameters from this
        /// property.
        /// </summary>
        public ReportDataBuilder(Instrument instrument)
            : base(instrument)
        {
            AlphaInstrument = instrument;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Set only in the constructor, so it always refers to the instrument given at
        /// construction.
        /// </summary>
        public Instrument AlphaInstrument { get; private set; }
        /// <summary>
        /// Appears in the General report's light-source section only when the alpha module is
        /// installed. The value is printed with default formatting.
        /// </summary>
        public float AlphaScreenLEDCurrent { get; set; }
        /// <summary>
        /// Printed in the MeasurementParams report only inside the factory calibration block. That
        /// block is built only when the factory calibration data has exactly three entries.
        /// </summary>
        public uint LastSuccessFactoryCalibrationPhase { get; set; }
        /// <summary>
        /// This and the following store properties return the live collections themselves, not
        /// copies. Anything a caller adds to or removes from them directly also shows up in the
        /// next BuildData call.
        /// </summary>
        public Dictionary<uint, List<string>> SubModuleInfo => _subModuleInfo;
        public Dictionary<uint, Tuple<long,long>> MeasurementParamsADConverter => _measurementParamsADConverter;
        public Dictionary<InstrumentCmdParser.MeasurementParamsADConverterSDmV, Tuple<float, float>> MeasurementParamsADConverterSDmV => _measurementParamsADConverterSDmV;
        public Dictionary<InstrumentCmdParser.GasControlModuleTypes, List<int>> GasControlParameters => _gasControlParameters;
        public List<Tuple<uint, float>> RefChannelPhotodiodeRelativeSpec => _refChannelPhotodiodeRelativeSpec;
        public Dictionary<InstrumentCmdParser.ExpandedDynamicRangePMTVoltages, List<Tuple<uint, float>>> PmtLinearityCorrectionTables => _pmtLinearityCorrectionTables;
        public Dictionary<InstrumentCmdParser.FlashDarkCorrections, long> FlashDarkCorrections => _flashDarkCorrections;
        public Dictionary<int, Tuple<string, uint, long>> LastEightADConversions => _lastEightADConversions;

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the base builder's data first, then each of this class's eight stores.
        /// AlphaScreenLEDCurrent and LastSuccessFactoryCalibrationPhase are not touched here, so
        /// they keep their last values.
        /// </summary>
        public override void ClearAllReportData()
        {
            base.ClearAllReportData();
            ClearSubModuleInfo();
            ClearMeasurementParamsADConverter();
            ClearMeasurementParamsADConverterSDmV();
            ClearGasControlParameters();
            ClearRefChannelPhotodiodeRelativeSpecs();
            ClearPmtLinearityCorrectionTables();
            ClearFlashDarkCorrections();
            ClearLastEightADConversions();
        }

        /// <summary>
        /// Replaces any entry for the same module id, so the last call wins. The list is stored by
        /// reference, and later changes to it by the caller appear in the report.
        /// </summary>
        public void AddSubModuleInfo(uint moduleId, List<string> value)
        {
            _subModuleInfo[moduleId] = value;
        }

        /// <summary>
        /// Empties the submodule store. The General report then skips its submodule table, because
        /// that table is built only when at least one entry exists.
        /// </summary>
        public void ClearSubModuleInfo()
        {
            _subModuleInfo.Clear();
        }

        /// <summary>
        /// Stores both values as one tuple under the given key and overwrites an earlier pair for
        /// the same key.
        /// </summary>
        public void AddMeasurementParamsADConverter(uint method, long value, long value2)
        {
            _measurementParamsADConverter[method] = new Tuple<long,long>(value, value2);
        }

        public void ClearMeasurementParamsADConverter()
        {
            _measurementParamsADConverter.Clear();
        }

        /// <summary>
        /// Stores (noise, offset) for the channel, replacing any previous pair for that channel.
        /// </summary>
        public void AddMeasurementParamsADConverterSDmV(InstrumentCmdParser.MeasurementParamsADConverterSDmV channel, float noise, float offset)
        {
            _measurementParamsADConverterSDmV[channel] = new Tuple<float, float>(noise, offset);
        }

        public void ClearMeasurementParamsADConverterSDmV()
        {
            _measurementParamsADConverterSDmV.Clear();
        }

        /// <summary>
        /// Replaces the parameter list for this module type. The list is kept by reference, and its
        /// order sets the column order in the gas control table.
        /// </summary>
        public void AddGasControlParameter(InstrumentCmdParser.GasControlModuleTypes type, List<int> value)
        {
            _gasControlParameters[type] = value;
        }

        public void ClearGasControlParameters()
        {
            _gasControlParameters.Clear();
        }

        /// <summary>
        /// Appends a (wavelength, response) point without checking for duplicates. Repeated
        /// wavelengths become repeated points in the graph.
        /// </summary>
        public void AddRefChannelPhotodiodeRelativeSpec(uint wlength, float resp)
        {
            _refChannelPhotodiodeRelativeSpec.Add(new Tuple<uint, float>(wlength, resp));
        }

        public void ClearRefChannelPhotodiodeRelativeSpecs()
        {
            _refChannelPhotodiodeRelativeSpec.Clear();
        }

        /// <summary>
        /// Sets or overwrites the correction for the channel, so only the last value per channel is
        /// reported.
        /// </summary>
        public void AddFlashDarkCorrection(InstrumentCmdParser.FlashDarkCorrections channel, long correction)
        {
            _flashDarkCorrections[channel] = correction;
        }

        public void ClearFlashDarkCorrections()
        {
            _flashDarkCorrections.Clear();
        }

        /// <summary>
        /// Appends one point to the table for tableType and creates the table's list on first use.
        /// For example, two calls with HighGainLinearity, (10, 0.5f) and then (20, 0.7f), leave a
        /// single list holding both points in that order. That list is drawn as one graph.
        /// </summary>
        public void AddPmtLinearityCorrectionTable(InstrumentCmdParser.ExpandedDynamicRangePMTVoltages tableType, uint xVal, float yVal)
        {
            if (!_pmtLinearityCorrectionTables.ContainsKey(tableType))
            {
                _pmtLinearityCorrectionTables[tableType] = new List<Tuple<uint, float>>();
            }

            // The indexer is safe here because the check above guarantees the key exists.
            _pmtLinearityCorrectionTables[tableType].Add(new Tuple<uint, float>(xVal, yVal));
        }

        public void ClearPmtLinearityCorrectionTables()
        {
            _pmtLinearityCorrectionTables.Clear();
        }

        /// <summary>
        /// Uses the current entry count as the new key, so entries get consecutive keys starting at
        /// 0. For example, after three adds the keys are 0, 1 and 2, and the fourth add uses key 3.
        /// This holds only while entries are added through this method and removed only by
        /// ClearLastEightADConversions, which restarts numbering at 0.
        /// </summary>
        public void AddLastEightADConversion(string channel, uint gain, long result)
        {
            _lastEightADConversions[_lastEightADConversions.Count()] = new Tuple<string, uint, long>(channel, gain, result);
        }

        public void ClearLastEightADConversions()
        {
            _lastEightADConversions.Clear();
        }

        /// <summary>
        /// Builds a new ReportData for the requested type and adds sections in a fixed order, so
        /// the order of the blocks below is the order in the report. Section Data dictionaries are
        /// filled with Add, which throws if two rows get the same label or a resource lookup
        /// returns null for a label. The Graphics and default branches replace data with the base
        /// builder's result.
        /// </summary>
        public override ReportData BuildData(ReportType type)
        {
            var data = new ReportData { ReportType = type };
            var stringBuilder = new StringBuilder();

            switch (type)
            {
                // Preface has a single section: instrument name, serial number, software version
                // and plate tray code.
                case ReportType.Preface:
                    var prefaceSection = new ReportSection();
                    var devInfoData = new Dictionary<string, string>();
                    devInfoData.Add(Vario_Instrument.REP_PrefaceInstrumentName, AlphaInstrument.Name);
                    devInfoData.Add(Vario_Instrument.REP_PrefaceSerialNumber, AlphaInstrument.SerialNumber);
                    stringBuilder.Clear();
                    // Builds the version as Major.Minor.Build with the minor number padded to two
                    // digits by "D2". For example, major 2, minor 5 and build 17 give "2.05.17".
                    stringBuilder.Append(AlphaInstrument.MajorVersion);
                    stringBuilder.Append(@".");
                    stringBuilder.Append(AlphaInstrument.MinorVersion.ToString("D2"));
                    stringBuilder.Append(@".");
                    stringBuilder.Append(AlphaInstrument.Build);
                    devInfoData.Add(Vario_Instrument.REP_PrefaceSWVersion, stringBuilder.ToString());
                    devInfoData.Add(Vario_Instrument.REP_PrefacePlateTrayCode, AlphaInstrument.PlateTrayCode.ToString());
                    prefaceSection.Data = devInfoData;
                    prefaceSection.Header = Vario_Instrument.REP_SectionPrefaceHeader;
                    data.Sections.Add(prefaceSection);
                    break;
                // General is made of several subsections, and each one appears only under the
                // condition checked before it.
                case ReportType.General:
                    var generalSection = new ReportSection();
                    var generalData = new Dictionary<string, string>();

                    // Lists every measurement method as a label with an empty value and leaves out
                    // the four kinetic, Tl endpoint and Tl spectrum methods. FarRed and
                    // Transmission take their labels from the VarioskanLux resources, and all
                    // other methods take theirs from the Vario resources.
                    foreach (var method in Instrument.MeasurementMethods)
                    {
                        if (method != MeasureMethod.FluorescenceKinetic &&
                            method != MeasureMethod.TlKinetic &&
                            method != MeasureMethod.TlEndpoint &&
                            method != MeasureMethod.TlSpectrum)
                        {
                            if (method == MeasureMethod.FarRed || method == MeasureMethod.Transmission)
                            {
                                generalData.Add(VarioskanLux_Instrument.ResourceManager.GetString(method.ToString()), String.Empty);
                            }
                            else
                            {
                                generalData.Add(Vario_Instrument.ResourceManager.GetString(method.ToString()), String.Empty);
                            }
                        }
                    }

                    generalSection.Data = generalData;
                    generalSection.Header = Vario_Instrument.REP_GeneralHeader;
                    generalSection.SubHeader = Vario_Instrument.REP_GeneralMeasumentMethodsHeader;
                    data.Sections.Add(generalSection);

                    // Scaling factor table, built only when the base builder holds scaling
                    // factors. It leaves out the same four methods and picks label resources the
                    // same way as above. Each row shows the method label, then Item1 and Item2
                    // under the factor and date/time headers.
                    if (ResultScalingFactors.Count() > 0)
                    {
                        generalSection = new ReportSection();
                        generalSection.TableHeaders.Add(Vario_Instrument.REP_GeneralMethod);
                        generalSection.TableHeaders.Add(Vario_Instrument.REP_GeneralScalinFactorFactorTitle);
                        generalSection.TableHeaders.Add(Vario_Instrument.REP_DateTimeTitle);
                        foreach (var resFactor in ResultScalingFactors)
                        {
                            if (resFactor.Key != MeasureMethod.FluorescenceKinetic &&
                                resFactor.Key != MeasureMethod.TlKinetic &&
                                resFactor.Key != MeasureMethod.TlEndpoint &&
                                resFactor.Key != MeasureMethod.TlSpectrum)
                            {
                                // The enum value converted to short is both the row id and the key
                                // in TableDatas, so each method yields exactly one row.
                                var tableData = new TableData { Id = Convert.ToInt16(resFactor.Key) };
                                if (resFactor.Key == MeasureMethod.FarRed || resFactor.Key == MeasureMethod.Transmission)
                                {
                                    tableData.IdString = VarioskanLux_Instrument.ResourceManager.GetString(resFactor.Key.ToString());
                                }
                                else
                                {
                                    tableData.IdString = Vario_Instrument.ResourceManager.GetString(resFactor.Key.ToString());
                                }
                                tableData.Values.Add(resFactor.Value.Item1.ToString());
                                tableData.Values.Add(resFactor.Value.Item2.ToString());
                                generalSection.TableDatas.Add(Convert.ToInt16(resFactor.Key), tableData);
                            }
                        }

                        generalSection.SubHeader = Vario_Instrument.REP_GeneralResultScalingFactorsHeader;
                        data.Sections.Add(generalSection);
                    }

                    // Default PMT voltage table. It follows the same pattern and exclusions as the
                    // scaling factor table, with Item1 under the voltage header and Item2 under
                    // the date/time header.
                    if (PMTVoltages.Count() > 0)
                    {
                        generalSection = new ReportSection();
                        generalSection.TableHeaders.Add(Vario_Instrument.REP_GeneralMethod);
                        generalSection.TableHeaders.Add(Vario_Instrument.REP_GeneralVoltageTitle);
                        generalSection.TableHeaders.Add(Vario_Instrument.REP_DateTimeTitle);
                        foreach (var voltage in PMTVoltages)
                        {
                            if (voltage.Key != MeasureMethod.FluorescenceKinetic &&
                                voltage.Key != MeasureMethod.TlKinetic &&
                                voltage.Key != MeasureMethod.TlEndpoint &&
                                voltage.Key != MeasureMethod.TlSpectrum)
                            {
                                var tableData = new TableData { Id = Convert.ToInt16(voltage.Key) };
                                if (voltage.Key == MeasureMethod.FarRed || voltage.Key == MeasureMethod.Transmission)
                                {
                                    tableData.IdString = VarioskanLux_Instrument.ResourceManager.GetString(voltage.Key.ToString());
                                }
                                else
                                {
                                    tableData.IdString = Vario_Instrument.ResourceManager.GetString(voltage.Key.ToString());
                                }
                                tableData.Values.Add(voltage.Value.Item1.ToString());
                                tableData.Values.Add(voltage.Value.Item2.ToString());
                                generalSection.TableDatas.Add(Convert.ToInt16(voltage.Key), tableData);
                            }
                        }

                        generalSection.SubHeader = Vario_Instrument.REP_GeneralDefaultPMTVoltagesHeader;
                        data.Sections.Add(generalSection);
                    }

                    // The light-source section is always added. The flash lamp intensity row is
                    // always present, and the LED current row is added only when the alpha module
                    // is installed.
                    generalData = new Dictionary<string, string>();
                    generalSection = new ReportSection();
                    generalData.Add(Vario_Instrument.REP_GeneralFlashLampRelativeIntensity, FlashLampRelativeIntensity.ToString());
                    if (AlphaInstrument.IsAlphaModuleInstalled)
                    {
                        generalData.Add(VarioskanLux_Instrument.REP_GeneralAlphaScreenLedCurrent, AlphaScreenLEDCurrent.ToString());
                    }
                    generalSection.SubHeader = VarioskanLux_Instrument.REP_GeneralLightSourcesHeader;
                    generalSection.Data = generalData;
                    data.Sections.Add(generalSection);

                    // Filter table, shown only with the lumino base module. Each filter's position
                    // is both row id and key, and the installation date is printed as
                    // day.month.year hours:minutes.
                    if (AlphaInstrument.IsLuminoBaseModuleInstalled)
                    {
                        generalSection = new ReportSection();
                        generalSection.TableHeaders.Add(Vario_Instrument.Position);
                        generalSection.TableHeaders.Add(Vario_Instrument.Name);
                        generalSection.TableHeaders.Add(Vario_Instrument.Wavelength);
                        generalSection.TableHeaders.Add(Vario_Instrument.Bandwidth);
                        generalSection.TableHeaders.Add(Vario_Instrument.REP_DateTimeTitle);
                        foreach (Filter filter in Instrument.Filters)
                        {
                            var tableData = new TableData { Id = filter.Position, IdString = filter.Position.ToString() };
                            tableData.Values.Add(filter.Name);
                            tableData.Values.Add(filter.Wavelength.ToString());
                            tableData.Values.Add(filter.Bandwidth.ToString());
                            tableData.Values.Add(filter.InstallationDate.ToString("dd.MM.yyyy HH:mm"));
                            generalSection.TableDatas.Add(filter.Position, tableData);
                        }

                        generalSection.SubHeader = VarioskanLux_Instrument.REP_GeneralLATModuleFiltersHeader;
                        data.Sections.Add(generalSection);
                    }

                    // Submodule table, built only when at least one submodule was added. Keys 1 to
                    // 4 get named labels, and any other key leaves IdString unset.
                    if (SubModuleInfo.Count > 0)
                    {
                        generalSection = new ReportSection();
                        generalSection.TableHeaders.Add(Vario_Instrument.SubModuleType);
                        generalSection.TableHeaders.Add(Vario_Instrument.SoftwareVersion);
                        generalSection.TableHeaders.Add(Vario_Instrument.REP_PrefaceSerialNumber);
                        foreach (var subModuleVersion in SubModuleInfo)
                        {
                            var tableData = new TableData { Id = Convert.ToInt16(subModuleVersion.Key) };
                            switch (subModuleVersion.Key)
                            {
                                case 1:
                                    tableData.IdString = VarioskanLux_Instrument.REP_GeneralSubModuleDispenser1;
                                    break;

                                case 2:
                                    tableData.IdString = VarioskanLux_Instrument.REP_GeneralSubModuleDispenser2;
                                    break;

                                case 3:
                                    tableData.IdString = VarioskanLux_Instrument.REP_GeneralSubModuleGasControlUnit;
                                    break;

                                case 4:
                                    tableData.IdString = VarioskanLux_Instrument.REP_GeneralSubModuleUSBDeviceController;
                                    break;
                            }

                            // Missing list entries become empty cells instead of throwing. For
                            // example, a list holding only "1.2" gives version "1.2" and an empty
                            // serial number.
                            tableData.Values.Add(subModuleVersion.Value.Count() > 0 ? subModuleVersion.Value[0] : String.Empty);
                            tableData.Values.Add(subModuleVersion.Value.Count() > 1 ? subModuleVersion.Value[1] : String.Empty);
                            generalSection.TableDatas.Add(Convert.ToInt16(subModuleVersion.Key), tableData);
                        }

                        generalSection.SubHeader = VarioskanLux_Instrument.REP_GeneralSubModuleInformationHeader;
                        data.Sections.Add(generalSection);
                    }

                    // LAT module serial numbers, only with the lumino base module. A serial number
                    // is listed only when it is non-empty. The section is still added with no rows
                    // if all three are empty.
                    if (AlphaInstrument.IsLuminoBaseModuleInstalled)
                    {
                        generalData = new Dictionary<string, string>();
                        generalSection = new ReportSection();
                        if (!String.IsNullOrEmpty(AlphaInstrument.LATLuminoModuleSerialNumber))
                        {
                            generalData.Add(VarioskanLux_Instrument.REP_GeneralLuminescence, AlphaInstrument.LATLuminoModuleSerialNumber);
                        }
                        if (!String.IsNullOrEmpty(AlphaInstrument.LATTRFModuleSerialNumber))
                        {
                            generalData.Add(VarioskanLux_Instrument.REP_GeneralTRF, AlphaInstrument.LATTRFModuleSerialNumber);
                        }
                        if (!String.IsNullOrEmpty(AlphaInstrument.LATAlphaModuleSerialNumber))
                        {
                            generalData.Add(VarioskanLux_Instrument.REP_GeneralAlphaScreen, AlphaInstrument.LATAlphaModuleSerialNumber);
                        }
                        generalSection.SubHeader = VarioskanLux_Instrument.REP_GeneralLATModuleSerialNumbersHeader;
                        generalSection.Data = generalData;
                        data.Sections.Add(generalSection);
                    }

                    // Each dispenser parameter set gets its own section. Only the sections whose
                    // item Equals the first item get the default-parameters subheader, and the
                    // rest get an empty subheader. The final row is a blank " " spacer.
                    var dispenserParameters = AlphaInstrument.GetDispenserParameters();
                    if (dispenserParameters.Count() > 0)
                    {
                        var defaultDispenserParameter = dispenserParameters.First();
                        foreach (var item in dispenserParameters)
                        {
                            generalData = new Dictionary<string, string>();
                            generalSection = new ReportSection();

                            generalData.Add(Vario_Instrument.REP_GeneralDispenserNumber, item.Dispenser.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserChangeDate,
                                item.WhenSet.ToString("dd.MM.yyyy HH:mm"));
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserSyringeSize, item.SyringeSize.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserTipType, item.TipType.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserStartSpeed, item.StartSpeed.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserSlope, item.Slope.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserTopDispensingSpeed,
                                item.TopSpeed.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserCuttoffSpeed, item.CutOffSpeed.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserTopAspirateSpeed,
                                item.AspirateSpeed.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserTipPos, item.TipPosition.ToString());
                            generalData.Add(Vario_Instrument.REP_GeneralDispenserPullBackVol, item.PullBackVolume.ToString());
                            // The blank key is unique within this section's dictionary because
                            // each iteration starts a new one.
                            generalData.Add(" ", " ");
                            generalSection.SubHeader = !item.Equals(defaultDispenserParameter)
                                ? String.Empty
                                : Vario_Instrument.REP_GeneralDefaultDispenserParametersHeader;
                            generalSection.Data = generalData;
                           
                            data.Sections.Add(generalSection);
                        }
                    }
                    break;

                // Motor positions, one row per step. Dispenser1Y is always left out. LuminoMotorX
                // and LuminoMotorY appear only with the lumino base module and take their labels
                // from the VarioskanLux resources, while all other motors use the Vario resources.
                case ReportType.ActualMotorPosSteps:
                    var actualMotorPosSdata = new Dictionary<string, string>();
                    var actualMotorPosSection = new ReportSection();
                    foreach (var motorPosStep in ActualMotorPosSteps)
                    {
                        if (motorPosStep.Key != VarioCmdParser.ActualMotorPosSteps.Dispenser1Y)
                        {
                            if((motorPosStep.Key == VarioCmdParser.ActualMotorPosSteps.LuminoMotorX || motorPosStep.Key == VarioCmdParser.ActualMotorPosSteps.LuminoMotorY))
                            {
                                if(AlphaInstrument.IsLuminoBaseModuleInstalled)
                                {
                                    actualMotorPosSdata.Add(VarioskanLux_Instrument.ResourceManager.GetString(motorPosStep.Key.ToString()),
                                        motorPosStep.Value.ToString());
                                }
                            }
                            else
                            {
                                actualMotorPosSdata.Add(Vario_Instrument.ResourceManager.GetString(motorPosStep.Key.ToString()),
                                    motorPosStep.Value.ToString());
                            }                            
                        }
                    }
                    
                    actualMotorPosSection.Data = actualMotorPosSdata;
                    actualMotorPosSection.Header = Vario_Instrument.REP_ActualMotorPosStepHeader;
                    data.Sections.Add(actualMotorPosSection);
                    break;

                // MeasurementParams is built from up to nine sections. The three tables and the
                // factory calibration, LAT and gas control sections are conditional, while the
                // bandwidth and emission voltage sections are always added.
                case ReportType.MeasurementParams:
                    var measurementParamsData = new Dictionary<string, string>();
                    var measurementParamsSection = new ReportSection();
                    var measParamsADConverter = MeasurementParamsADConverter;

                    // The AD converter table is added only when the store has entries. Its rows go
                    // into TableDatas, and its Data stays an empty dictionary.
                    if (measParamsADConverter.Count() > 0)
                    {
                        measurementParamsSection.Data = measurementParamsData;
                        measurementParamsSection.TableHeaders
                            .Add(VarioskanLux_Instrument.REP_MeasurementParamsGainAdjustFactorHeader);
                        measurementParamsSection.TableHeaders
                            .Add(VarioskanLux_Instrument.REP_MeasurementParamsOffsetCalibrationHeader);
                        measurementParamsSection.TableHeaders
                            .Add(VarioskanLux_Instrument.REP_MeasurementParamsFullScaleCalibrationHeader);
                        // Each key appears twice in the row: as the IdString label and as the row
                        // id converted to short.
                        foreach (var line in measParamsADConverter)
                        {
                            var tableData = new TableData { Id = Convert.ToInt16(line.Key) };
                            tableData.IdString = line.Key.ToString();
                            tableData.Values.Add(line.Value.Item1.ToString());
                            tableData.Values.Add(line.Value.Item2.ToString());
                            measurementParamsSection.TableDatas.Add(tableData.Id, tableData);
                        }
                        measurementParamsSection.Header = Vario_Instrument.REP_MeasurementParamsHeader;
                        measurementParamsSection.SubHeader = Vario_Instrument.REP_MeasurementParamsADConverterHeader;
                        data.Sections.Add(measurementParamsSection);
                    }

                    measurementParamsData = new Dictionary<string, string>();
                    measurementParamsSection = new ReportSection();
                    var measParamsADConverterSDmV = MeasurementParamsADConverterSDmV;
                    // The AD converter noise/offset table, labelled per channel through a resource
                    // lookup on the enum name. Data ends up as an empty dictionary, and every
                    // value lives in TableDatas.
                    if (measParamsADConverterSDmV.Count() > 0)
                    {
                        measurementParamsSection.Data = measurementParamsData;
                        measurementParamsSection.TableHeaders
                            .Add(VarioskanLux_Instrument.REP_MeasurementParamsChannelHeader);
                        measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsNoiseHeader);
                        measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsOffsetHeader);
                        foreach (var line in measParamsADConverterSDmV)
                        {
                            var tableData = new TableData { Id = Convert.ToInt16(line.Key) };
                            tableData.IdString = VarioskanLux_Instrument.ResourceManager.GetString(line.Key.ToString());
                            tableData.Values.Add(line.Value.Item1.ToString());
                            tableData.Values.Add(line.Value.Item2.ToString());
                            measurementParamsSection.TableDatas.Add(tableData.Id, tableData);
                        }
                        measurementParamsData = new Dictionary<string, string>();
                        measurementParamsSection.Data = measurementParamsData;
                        measurementParamsSection.SubHeader =
                            Vario_Instrument.REP_MeasurementParamsADConverterSDmVHeader;
                        data.Sections.Add(measurementParamsSection);
                    }

                    measurementParamsData = new Dictionary<string, string>();
                    measurementParamsSection = new ReportSection();

                    // Read once here because the factory calibration block and the LAT dynamic
                    // range block further down both use it.
                    var dynRangeVoltagesLumiSens = MeasurementParamsDynRangeVoltagesLumiSens;
                    var factorySettings = MeasurementParamsFactoryCalibrationData;
                    // The factory calibration block is built only when exactly three entries
                    // exist, and it reads those three keys directly. With any other count the
                    // whole block is skipped, including the LAT PMT calibration date and the
                    // last-success phase rows.
                    if (factorySettings.Count() == 3)
                    {
                        measurementParamsData.Add(Vario_Instrument.REP_MeasurementParamsFactoryCalibrationDateTime,
                                factorySettings[VarioCmdParser.MeasurementParamsFactoryCalibrationData.factoryCalibrationDate]);
                        measurementParamsData.Add(Vario_Instrument.REP_MeasurementParamsPMTVoltageEmission405,
                            factorySettings[VarioCmdParser.MeasurementParamsFactoryCalibrationData.PMT405Voltage]);
                        measurementParamsData.Add(Vario_Instrument.REP_MeasurementParamsPMTVoltageEmission695,
                            factorySettings[VarioCmdParser.MeasurementParamsFactoryCalibrationData.PMT695Voltage]);

                        // The LAT PMT calibration date row is added only when the lumi-sens data
                        // has any entries.
                        if (dynRangeVoltagesLumiSens.Count() > 0)
                        {
                            measurementParamsData
                                .Add(VarioskanLux_Instrument
                                        .REP_MeasurementParamsDynRangeVoltagesLumiSensCalibrationDate,
                                    dynRangeVoltagesLumiSens[VarioCmdParser.MeasurementParamsDynRangeVoltagesLumiSens.LATPMTCalibrationDate]);
                        }
                        measurementParamsData.Add(VarioskanLux_Instrument.REP_MeasurementParamsLastSuccessCalibrationPhase, LastSuccessFactoryCalibrationPhase.ToString());
                        measurementParamsSection.Data = measurementParamsData;
                        measurementParamsSection.SubHeader =
                            Vario_Instrument.REP_MeasurementParamsFactoryCalibrationDataHeader;
                        data.Sections.Add(measurementParamsSection);
                    }

                    measurementParamsData = new Dictionary<string, string>();
                    measurementParamsSection = new ReportSection();
                    // Bandwidth selection rows, labelled through the VarioskanLux resources by
                    // enum name. The section is always added, even with no rows.
                    foreach (var bandSel in MeasurementParamsBandwidthSelection)
                    {
                        measurementParamsData.Add(VarioskanLux_Instrument.ResourceManager.GetString(bandSel.Key.ToString()), bandSel.Value.ToString());
                    }

                    measurementParamsSection.Data = measurementParamsData;
                    measurementParamsSection.SubHeader =
                        Vario_Instrument.REP_MeasurementParamsBandwidthSelectionHeader;
                    data.Sections.Add(measurementParamsSection);

                    measurementParamsData = new Dictionary<string, string>();
                    measurementParamsSection = new ReportSection();
                    // Emission dynamic-range voltages, labelled through the Vario resources. Like
                    // the section above, it is always added.
                    foreach (var emissionVoltage in MeasurementParamsDynRangeVoltagesEmission)
                    {
                        measurementParamsData.Add(Vario_Instrument.ResourceManager.GetString(emissionVoltage.Key.ToString()), emissionVoltage.Value.ToString());
                    }

                    measurementParamsSection.Data = measurementParamsData;
                    measurementParamsSection.SubHeader = Vario_Instrument.REP_MeasurementParamsDynRangeVoltagesEmission;
                    data.Sections.Add(measurementParamsSection);

                    measurementParamsData = new Dictionary<string, string>();
                    measurementParamsSection = new ReportSection();
                    // The LAT dynamic-range block reads five fixed keys whenever the lumi-sens
                    // data is non-empty. Three of them are PMT gain voltages, and the other two
                    // are the reference LED integration time and the reference channel offset.
                    if (dynRangeVoltagesLumiSens.Count() > 0)
                    {
                        measurementParamsData.Add(Vario_Instrument.REP_MeasurementParamsDynRangeVoltagesLumiSensLowGain, dynRangeVoltagesLumiSens[VarioCmdParser.MeasurementParamsDynRangeVoltagesLumiSens.PMT695LowGain]);
                        measurementParamsData.Add(Vario_Instrument.REP_MeasurementParamsDynRangeVoltagesLumiSensMediumLowGain, dynRangeVoltagesLumiSens[VarioCmdParser.MeasurementParamsDynRangeVoltagesLumiSens.PMT695MediumLowGain]);
                        measurementParamsData.Add(Vario_Instrument.REP_MeasurementParamsDynRangeVoltagesLumiSensMediumHighGain, dynRangeVoltagesLumiSens[VarioCmdParser.MeasurementParamsDynRangeVoltagesLumiSens.PMT695MediumHighGain]);
                        measurementParamsData.Add(VarioskanLux_Instrument.REP_MeasurementParamsDynRangeVoltagesLATRefLed, dynRangeVoltagesLumiSens[VarioCmdParser.MeasurementParamsDynRangeVoltagesLumiSens.LATRefLedIntegrationTime]);
                        measurementParamsData.Add(VarioskanLux_Instrument.REP_MeasurementParamsDynRangeVoltagesLATHomeOffset, dynRangeVoltagesLumiSens[VarioCmdParser.MeasurementParamsDynRangeVoltagesLumiSens.LATReferenceChannelOffset]);
                        measurementParamsSection.Data = measurementParamsData;
                        measurementParamsSection.SubHeader = VarioskanLux_Instrument.REP_MeasurementParamsDynRangeVoltagesLAT;
                        data.Sections.Add(measurementParamsSection);
                    }

                    // Because && binds tighter than ||, this reads as: gas module installed AND
                    // (oxygen target set OR carbon dioxide target set). A target counts as set
                    // when it is non-null and not Int32.MinValue.
                    if (AlphaInstrument.IsGasControlModuleInstalled && (AlphaInstrument.GasControlTargetOxygenLevel != null && AlphaInstrument.GasControlTargetOxygenLevel != Int32.MinValue || AlphaInstrument.GasControlTargetCarbonDioxideLevel != null && AlphaInstrument.GasControlTargetCarbonDioxideLevel != Int32.MinValue))
                    {
                        measurementParamsData = new Dictionary<string, string>();
                        measurementParamsSection = new ReportSection();
                        if (AlphaInstrument.GasControlTargetOxygenLevel != null && AlphaInstrument.GasControlTargetOxygenLevel != Int32.MinValue)
                        {
                            // Stored targets are in tenths, so dividing by 10.0 gives one decimal
                            // place. For example, 205 is printed as "20.5".
                            measurementParamsData.Add(VarioskanLux_Instrument.REP_MeasurementParamsCurrentOxygenTarget, (AlphaInstrument.GasControlTargetOxygenLevel / 10.0).ToString());
                        }
                        if (AlphaInstrument.GasControlTargetCarbonDioxideLevel != null && AlphaInstrument.GasControlTargetCarbonDioxideLevel != Int32.MinValue)
                        {
                            measurementParamsData.Add(VarioskanLux_Instrument.REP_MeasurementParamsCurrentCarbonDioxideTarget, (AlphaInstrument.GasControlTargetCarbonDioxideLevel / 10.0).ToString());
                        }
                        measurementParamsSection.Data = measurementParamsData;
                        measurementParamsSection.SubHeader = VarioskanLux_Instrument.REP_MeasurementParamsGasControlSettingsHeader;
                        data.Sections.Add(measurementParamsSection);
                    }

                    // Gas control parameter table, only with the gas control module and only when
                    // parameters were added. Each row starts with the type label and then lists
                    // that type's values in list order.
                    if (AlphaInstrument.IsGasControlModuleInstalled)
                    {
                        measurementParamsData = new Dictionary<string, string>();
                        measurementParamsSection = new ReportSection();
                        var gasControlData = GasControlParameters;
                        if (gasControlData.Count() > 0)
                        {
                            measurementParamsSection.Data = measurementParamsData;
                            measurementParamsSection.TableHeaders
                                .Add(VarioskanLux_Instrument.REP_MeasurementParamsGasControlType);
                            measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsGasControlKP);
                            measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsGasControlTI);
                            measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsGasControlIR);
                            measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsGasControlIL);
                            measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsGasControlTD);
                            measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsGasControlFD);
                            measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsOffsetHeader);
                            measurementParamsSection.TableHeaders.Add(VarioskanLux_Instrument.REP_MeasurementParamsGasControlFactor);
                            foreach (var line in gasControlData)
                            {
                                var tableData = new TableData { Id = Convert.ToInt16(line.Key), IdString = VarioskanLux_Instrument.ResourceManager.GetString(line.Key.ToString())};
                                foreach (var value in line.Value)
                                {
                                    tableData.Values.Add(value.ToString());
                                }
                                measurementParamsSection.TableDatas.Add(tableData.Id, tableData);
                            }
                            measurementParamsData = new Dictionary<string, string>();
                            measurementParamsSection.Data = measurementParamsData;
                            measurementParamsSection.SubHeader =
                                VarioskanLux_Instrument.REP_MeasurementParamsGasControlParamsHeader;
                            data.Sections.Add(measurementParamsSection);
                        }
                    }
                    break;

                // Graphics starts from the base builder's graphics report and appends one more
                // section. That section is added even when it holds no graphs.
                case ReportType.Graphics:
                    data = base.BuildData(type);
                    var graphicsSection = new ReportSection();
                    // The photodiode graph goes into graphicsSection, which is added once at the
                    // end of this case.
                    if (RefChannelPhotodiodeRelativeSpec.Count > 0)
                    {
                        var graphData = new GraphData();
                        graphData.XAxisTitle = Vario_Instrument.REP_ExcitationSpectrumCurveXAxisTitle;
                        graphData.YAxisTitle = Vario_Instrument.REP_RelaFluoroEmissionCurveYAxisTitle;
                        foreach (var coordinate in RefChannelPhotodiodeRelativeSpec)
                        {
                            graphData.XValues.Add(coordinate.Item1);
                            graphData.YValues.Add(coordinate.Item2);
                        }
                        graphicsSection.GraphDatas.Add(VarioskanLux_Instrument.REP_ReferencePhotodiodeSpecTitle, graphData);
                    }

                    // Each PMT linearity table becomes one graph. Its points are plotted in the
                    // order they were added.
                    foreach (var pmtTable in PmtLinearityCorrectionTables)
                    {
                        var graphData = new GraphData();
                        graphData.XAxisTitle = VarioskanLux_Instrument.REP_PMTLinearityCorrectionXAxisTitle;
                        graphData.YAxisTitle = VarioskanLux_Instrument.REP_PMTLinearityCorrectionYAxisTitle;
                        foreach (var coordinate in pmtTable.Value)
                        {
                            graphData.XValues.Add(coordinate.Item1);
                            graphData.YValues.Add(coordinate.Item2);
                        }

                        // The title depends on the gain table. A key not matched by any case still
                        // has its graph built, but the graph is not added to the section.
                        switch (pmtTable.Key)
                        {
                            case InstrumentCmdParser.ExpandedDynamicRangePMTVoltages.HighGainLinearity:
                                graphicsSection.GraphDatas.Add(VarioskanLux_Instrument.REP_PMTHighGainLinearityTitle, graphData);
                                break;

                            case InstrumentCmdParser.ExpandedDynamicRangePMTVoltages.MediumHighGainLinearity:
                                graphicsSection.GraphDatas.Add(VarioskanLux_Instrument.REP_PMTMediumHighGainLinearityTitle, graphData);
                                break;

                            case InstrumentCmdParser.ExpandedDynamicRangePMTVoltages.MediumLowGainLinearity:
                                graphicsSection.GraphDatas.Add(VarioskanLux_Instrument.REP_PMTMediumLowGainLinearityTitle, graphData);
                                break;

                            case InstrumentCmdParser.ExpandedDynamicRangePMTVoltages.LowGainLinearity:
                                graphicsSection.GraphDatas.Add(VarioskanLux_Instrument.REP_PMTLowGainLinearityTitle, graphData);
                                break;
                        }
                    }
                    data.Sections.Add(graphicsSection);
                    break;

                // MechanicalElectronicsParams is built from up to ten kinds of sections in a fixed
                // order. Those for the heating elements and the dispenser-free blocks below repeat
                // or appear as their data allows.
                case ReportType.MechanicalElectronicsParams:
                    var mechAndElectParamsData = new Dictionary<string, string>();
                    var mechAndElectParamsSection = new ReportSection();
                    var plateMotorInfo = MechAndElectParamsPlateMotors;
                    // The plate motor block is built only when exactly 13 entries exist. It reads
                    // its keys directly, and the three lumino rows are added only when the lumino
                    // base module is installed.
                    if (plateMotorInfo.Count() == 13)
                    {
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsCalibratedX,
                            plateMotorInfo[PlateMotors.CalibratedX]);
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsCalibratedY,
                            plateMotorInfo[PlateMotors.CalibratedY]);
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsAlignX,
                            plateMotorInfo[PlateMotors.AlignX]);
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsAlignY,
                            plateMotorInfo[PlateMotors.AlignY]);
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsXOffsetTopPhotometricFluo,
                            plateMotorInfo[PlateMotors.XOffset]);
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsYOffsetTopPhotometricFluo,
                            plateMotorInfo[PlateMotors.YOffset]);
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsXOffsetBottomFluo,
                            plateMotorInfo[PlateMotors.BottomXOffset]);
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsYOffsetBottomFluo,
                            plateMotorInfo[PlateMotors.BottomYOffset]);
                        if (AlphaInstrument.IsLuminoBaseModuleInstalled)
                        {
                            mechAndElectParamsData.Add(VarioskanLux_Instrument.REP_MechAndElectParamsPlateMotorsXMotorHomeSensorLumi,
                                plateMotorInfo[PlateMotors.LuminoXMotorHomeSensor]);
                            mechAndElectParamsData.Add(VarioskanLux_Instrument.REP_MechAndElectParamsPlateMotorsYMotorHomeSensorLumi,
                                plateMotorInfo[PlateMotors.LuminoYMotorHomeSensor]);
                            mechAndElectParamsData.Add(VarioskanLux_Instrument.REP_MechAndElectParamsPlateMotorsLumisensOffsetDate,
                                plateMotorInfo[PlateMotors.LATPMTOffsetCalibrationDate]);
                        }
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsXPlateOutPos,
                            plateMotorInfo[PlateMotors.XPlateOutPos]);
                        mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsPlateMotorsYPlateOutPos,
                            plateMotorInfo[PlateMotors.YPlateOutPos]);
                        mechAndElectParamsSection.Data = mechAndElectParamsData;
                        mechAndElectParamsSection.Header = Vario_Instrument.REP_MechanicalElectronicsParamsHeader;
                        mechAndElectParamsSection.SubHeader = Vario_Instrument.REP_MechAndElectParamsPlateMotorsHeader;
                        data.Sections.Add(mechAndElectParamsSection);
                    }

                    mechAndElectParamsData = new Dictionary<string, string>();
                    mechAndElectParamsSection = new ReportSection();
                    var gratingSetting = MechAndElectParamsGratingControlsOffset;
                    // The grating offset block needs all four grating entries and ends with a
                    // blank spacer row. Only this grating block gets a subheader, and the
                    // home-reference and constant blocks follow it without one.
                    if (gratingSetting.Count() == 4)
                    {
                        mechAndElectParamsData
                            .Add(Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsExcitationGrating1Offset,
                                gratingSetting[GratingControls.ExcitationGrating1].ToString());
                        mechAndElectParamsData
                            .Add(Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsExcitationGrating2Offset,
                                gratingSetting[GratingControls.ExcitationGrating2].ToString());
                        mechAndElectParamsData
                            .Add(Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsEmissionGrating1Offset,
                                gratingSetting[GratingControls.EmissionGrating1].ToString());
                        mechAndElectParamsData
                            .Add(Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsEmissionGrating2Offset,
                                gratingSetting[GratingControls.EmissionGrating2].ToString());
                        mechAndElectParamsData.Add(" ", " ");
                        mechAndElectParamsSection.Data = mechAndElectParamsData;
                        mechAndElectParamsSection.SubHeader =
                            Vario_Instrument.REP_MechAndElectParamsGratingControlsHeader;
                        data.Sections.Add(mechAndElectParamsSection);
                    }

                    mechAndElectParamsData = new Dictionary<string, string>();
                    mechAndElectParamsSection = new ReportSection();
                    gratingSetting = MechAndElectParamsGratingControlsHomeReference;
                    // Grating home-reference values, added only when all four gratings are
                    // present. This block also ends with a spacer row.
                    if (gratingSetting.Count() == 4)
                    {
                        mechAndElectParamsData.Add(
                            Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsExcitationGrating1HomeRef,
                            gratingSetting[GratingControls.ExcitationGrating1]
                                .ToString());
                        mechAndElectParamsData.Add(
                            Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsExcitationGrating2HomeRef,
                            gratingSetting[GratingControls.ExcitationGrating2]
                                .ToString());
                        mechAndElectParamsData.Add(
                            Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsEmissionGrating1HomeRef,
                            gratingSetting[GratingControls.EmissionGrating1].ToString());
                        mechAndElectParamsData.Add(
                            Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsEmissionGrating2HomeRef,
                            gratingSetting[GratingControls.EmissionGrating2].ToString());
                        mechAndElectParamsData.Add(" ", " ");
                        mechAndElectParamsSection.Data = mechAndElectParamsData;
                        data.Sections.Add(mechAndElectParamsSection);
                    }

                    mechAndElectParamsData = new Dictionary<string, string>();
                    mechAndElectParamsSection = new ReportSection();
                    var gratingConstSetting = MechAndElectParamsGratingControlsConst;
                    // Grating constants, added only when all four gratings are present. This block
                    // has no spacer row.
                    if (gratingConstSetting.Count() == 4)
                    {
                        mechAndElectParamsData.Add(
                            Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsExcitationGrating1Const,
                            gratingConstSetting[GratingControls.ExcitationGrating1].ToString());
                        mechAndElectParamsData.Add(
                            Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsExcitationGrating2Const,
                            gratingConstSetting[GratingControls.ExcitationGrating2].ToString());
                        mechAndElectParamsData.Add(
                            Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsEmissionGrating1Const,
                            gratingConstSetting[GratingControls.EmissionGrating1].ToString());
                        mechAndElectParamsData.Add(
                            Vario_Instrument.REP_MechAndElectParamsPlateGratingControlsEmissionGrating2Const,
                            gratingConstSetting[GratingControls.EmissionGrating2].ToString());
                        mechAndElectParamsSection.Data = mechAndElectParamsData;
                        data.Sections.Add(mechAndElectParamsSection);
                    }

                    mechAndElectParamsData = new Dictionary<string, string>();
                    mechAndElectParamsSection = new ReportSection();
                    // Temperature AD offsets and limits, labelled through the Vario resources by
                    // enum name. The section is always added, even with no rows.
                    foreach (var adLevelVal in MechAndElectParamsTemperatureADOffsetsLimits)
                    {
                        mechAndElectParamsData.Add(Vario_Instrument.ResourceManager.GetString(adLevelVal.Key.ToString()), adLevelVal.Value.ToString());
                    }
                    mechAndElectParamsSection.Data = mechAndElectParamsData;
                    mechAndElectParamsSection.SubHeader =
                        Vario_Instrument.REP_MechAndElectParamsTemperatureADOffsetLimitHeader;
                    data.Sections.Add(mechAndElectParamsSection);

                    // Each heating element gets its own section. The index decides which one
                    // carries the header and which one skips the spacer. For example, with three
                    // elements the indices are 0, 1 and 2: index 0 gets the header, and indices 0
                    // and 1 get the spacer.
                    var heatingElementIndex = 0;
                    foreach (var heatingElementPair in MechAndElectParamsHeatingElements)
                    {
                        mechAndElectParamsData = new Dictionary<string, string>();
                        mechAndElectParamsSection = new ReportSection();
                        var heatingElement = heatingElementPair.Value;
                        // Tray, Top and Bottom each fill five rows: temperature, offset, slope,
                        // slope start and last change. Top uses the LeftCeiling resource labels
                        // and Bottom uses the RightCeiling ones. Any other key produces a section
                        // that holds only the spacer row, if any.
                        switch (heatingElementPair.Key)
                        {
                            case TemperatureElements.Tray:
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsTrayTemperature,
                                    heatingElement.Temperature.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsTrayOffset,
                                    heatingElement.Offset.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsTraySlope,
                                    heatingElement.Slope.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsTraySlopeStart,
                                    heatingElement.SlopeStart.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsTrayLastChanged,
                                    heatingElement.LastChange.ToString());
                                break;

                            case TemperatureElements.Top:
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsLeftCeilingTemperature,
                                    heatingElement.Temperature.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsLeftCeilingOffset,
                                    heatingElement.Offset.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsLeftCeilingSlope,
                                    heatingElement.Slope.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsLeftCeilingSlopeStart,
                                    heatingElement.SlopeStart.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsLeftCeilingLastChanged,
                                    heatingElement.LastChange.ToString());
                                break;

                            case TemperatureElements.Bottom:
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsRightCeilingTemperature,
                                    heatingElement.Temperature.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsRightCeilingOffset,
                                    heatingElement.Offset.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsRightCeilingSlope,
                                    heatingElement.Slope.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsRightCeilingSlopeStart,
                                    heatingElement.SlopeStart.ToString());
                                mechAndElectParamsData.Add(Vario_Instrument.REP_MechAndElectParamsHeatingElementsRightCeilingLastChanged,
                                    heatingElement.LastChange.ToString());
                                break;
                        }

                        // Every heating element block but the last gets the blank " " spacer row.
                        if (heatingElementIndex != MechAndElectParamsHeatingElements.Count() - 1)
                        {
                            mechAndElectParamsData.Add(" ", " ");
                        }

                        // Only the first element's section carries the heating elements header, so
                        // the later sections appear as a continuation under it.
                        if (heatingElementIndex == 0)
                        {
                            mechAndElectParamsSection.SubHeader =
                                Vario_Instrument.REP_MechAndElectParamsHeatingElementsHeader;
                        }

                        mechAndElectParamsSection.Data = mechAndElectParamsData;
                        data.Sections.Add(mechAndElectParamsSection);
                        heatingElementIndex++;
                    }

                    mechAndElectParamsData = new Dictionary<string, string>();
                    mechAndElectParamsSection = new ReportSection();
                    // Default plate parameters, labelled through the Vario resources. The section
                    // is always added.
                    foreach (var plateParams in MechAndElectParamsDefaultPlateParams)
                    {
                        mechAndElectParamsData
                            .Add(Vario_Instrument.ResourceManager.GetString(plateParams.Key.ToString()),
                                plateParams.Value.ToString());
                    }
                    mechAndElectParamsSection.Data = mechAndElectParamsData;
                    mechAndElectParamsSection.SubHeader =
                        Vario_Instrument.REP_MechAndElectParamsDefaultPlateParamsHeader;
                    data.Sections.Add(mechAndElectParamsSection);

                    mechAndElectParamsData = new Dictionary<string, string>();
                    mechAndElectParamsSection = new ReportSection();
                    // The flash dark correction section is always added. Every channel is listed
                    // when the lumino base module is installed; otherwise the LATPMTChannel and
                    // LATReference entries are left out.
                    foreach (var correction in FlashDarkCorrections)
                    {
                        if (AlphaInstrument.IsLuminoBaseModuleInstalled || (correction.Key != InstrumentCmdParser.FlashDarkCorrections.LATPMTChannel && correction.Key != InstrumentCmdParser.FlashDarkCorrections.LATReference))
                        {
                            mechAndElectParamsData.Add(VarioskanLux_Instrument.ResourceManager.GetString(correction.Key.ToString()), correction.Value.ToString());
                        }
                    }                    
                    mechAndElectParamsSection.Data = mechAndElectParamsData;
                    mechAndElectParamsSection.SubHeader = VarioskanLux_Instrument.REP_MechAndElectParamsFlashDarkCorrectionsHeader;
                    data.Sections.Add(mechAndElectParamsSection);

                    mechAndElectParamsData = new Dictionary<string, string>();
                    mechAndElectParamsSection = new ReportSection();
                    // Table of recorded AD conversions in key order. The row id is the insertion
                    // index, the label is the channel name, and gain and result fill the two value
                    // columns.
                    var eightADConversions = LastEightADConversions;
                    if (eightADConversions.Count() > 0)
                    {
                        mechAndElectParamsSection.Data = mechAndElectParamsData;
                        mechAndElectParamsSection.TableHeaders
                            .Add(VarioskanLux_Instrument.REP_MeasurementParamsChannelHeader);
                        mechAndElectParamsSection.TableHeaders
                            .Add(VarioskanLux_Instrument.REP_MechAndElectParamsGainHeader);
                        mechAndElectParamsSection.TableHeaders
                            .Add(VarioskanLux_Instrument.REP_MechAndElectParamsResultHeader);
                        foreach (var line in eightADConversions)
                        {
                            var tableData = new TableData { Id = Convert.ToInt16(line.Key), IdString = line.Value.Item1 };
                            tableData.Values.Add(line.Value.Item2.ToString());
                            tableData.Values.Add(line.Value.Item3.ToString());
                            mechAndElectParamsSection.TableDatas.Add(tableData.Id, tableData);
                        }
                        mechAndElectParamsSection.Data = mechAndElectParamsData;
                        mechAndElectParamsSection.SubHeader =
                            VarioskanLux_Instrument.REP_MechAndElectParamsLastEightADConversionsHeader;
                        data.Sections.Add(mechAndElectParamsSection);
                    }
                    break;

                // Every other report type comes unchanged from the base builder.
                default:
                    data = base.BuildData(type);
                    break;
            }
            return data;
        }

        /// <summary>
        /// Returns the localized name for a startup check index from StartUpItemMap. Any index
        /// outside 0 to 35, such as -1 or 36, gets the unknown-item text instead of throwing.
        /// </summary>
        protected override string GetLocalizedStartupCheckName(int item)
        {
            string result;
            if (!StartUpItemMap.TryGetValue(item, out result))
            {
                result = VarioskanLux_Instrument.StartupStatus_UnknownItem;
            }
            return result;
        }

        #endregion
    }
}
