using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    /// <summary>
    /// Formats the commands of the reader and parses its replies. A command is one line: its mnemonic
    /// and arguments separated by single spaces. A reply is the mnemonic alone, then zero or more data
    /// lines, then "&lt;MNEMONIC&gt; END &lt;status&gt;".
    /// </summary>
    public class InstrumentCmdParser
    {
        #region [Parameter]

        private static readonly Dictionary<CommandType, String> Mnemonics = new Dictionary<CommandType, String>
        {
            { CommandType.Version, "VER" },
            { CommandType.SetDateTime, "CLK" },
            { CommandType.ErrorAcknowledge, "EAK" },
            { CommandType.StatusReporting, "STR" },
            { CommandType.UserDefinedParameter, "UDP" },
            { CommandType.GetUserDefinedParameters, "UPG" },
            { CommandType.SaveUserDefinedParameter, "UPS" },
            { CommandType.Report, "REP" },
            { CommandType.LATModuleParameterConfigUser, "LFI" },
            { CommandType.LuminoModuleCalibration, "LMC" },
            { CommandType.SetTemperature, "TMP" },
            { CommandType.StopTemperatureMonitoring, "TMS" },
            { CommandType.PlateIn, "PIN" },
            { CommandType.PlateOut, "POU" },
            { CommandType.PlateMoveParameters, "PMP" },
            { CommandType.Shake, "SHK" },
            { CommandType.StopShake, "SSH" },
            { CommandType.DefinePlate, "PLA" },
            { CommandType.MeasurePoints, "MPT" },
            { CommandType.MeasurementMethod, "MME" },
            { CommandType.MeasurementParameters, "MPA" },
            { CommandType.SettleDelay, "DLY" },
            { CommandType.AutoCalibrate, "ACA" },
            { CommandType.AutoPrime, "APR" },
            { CommandType.DispenserParameters, "DPA" },
            { CommandType.LuminoModuleFilters, "LMF" },
            { CommandType.TRFTimings, "TRT" },
            { CommandType.ExtendedDynamicRange, "SET" },
            { CommandType.PMTVoltage, "PMT" },
            { CommandType.Measure, "MEA" },
            { CommandType.MeasureMTP, "MTP" },
            { CommandType.AutoMeasure, "AME" },
            { CommandType.Dispense, "DI" },
            { CommandType.CheckErrors, "ERR" },
            { CommandType.Wavelengths, "WLS" },
            { CommandType.Spectrum, "SPC" },
            { CommandType.UserInteraction, "UIA" }
        };

        private const String DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        #endregion [Parameter]

        #region [Report enums]

        /// <summary>
        /// Motors of the actual motor position report (REP 10), by their index.
        /// </summary>
        public enum ActualMotorPosSteps
        {
            PlateX = 0,
            PlateY = 1,
            Dispenser1Y = 2,
            LuminoMotorX = 3,
            LuminoMotorY = 4
        }

        /// <summary>
        /// Values of the factory calibration report (REP 11), by their index.
        /// </summary>
        public enum MeasurementParamsFactoryCalibrationData
        {
            factoryCalibrationDate = 0,
            PMT405Voltage = 1,
            PMT695Voltage = 2
        }

        /// <summary>
        /// Values of the LumiSens dynamic range voltages report (REP 12), by their index.
        /// </summary>
        public enum MeasurementParamsDynRangeVoltagesLumiSens
        {
            PMT695LowGain = 0,
            PMT695MediumLowGain = 1,
            PMT695MediumHighGain = 2,
            LATRefLedIntegrationTime = 3,
            LATReferenceChannelOffset = 4,
            LATPMTCalibrationDate = 5
        }

        /// <summary>
        /// Values of the emission dynamic range voltages report (REP 13), by their index.
        /// </summary>
        public enum MeasurementParamsDynRangeVoltagesEmission
        {
            EmissionHighGain = 0,
            EmissionMediumGain = 1,
            EmissionLowGain = 2
        }

        /// <summary>
        /// Excitation and emission bandwidth pairs of the bandwidth selection report (REP 14), in the order of its values.
        /// </summary>
        public enum MeasurementParamsBandwidthSelection
        {
            ExBW5narrowEmBW5 = 0,
            ExBW5narrowEmBW12 = 1,
            ExBW12narrowEmBW5 = 2,
            ExBW12narrowEmBW12 = 3,
            ExBW12normalEmBW5 = 4,
            ExBW12normalEmBW12 = 5
        }

        /// <summary>
        /// Values of the plate motors report (REP 6), by their index.
        /// </summary>
        public enum PlateMotors
        {
            CalibratedX = 0,
            CalibratedY = 1,
            AlignX = 2,
            AlignY = 3,
            XOffset = 4,
            YOffset = 5,
            BottomXOffset = 6,
            BottomYOffset = 7,
            LuminoXMotorHomeSensor = 8,
            LuminoYMotorHomeSensor = 9,
            LATPMTOffsetCalibrationDate = 10,
            XPlateOutPos = 11,
            YPlateOutPos = 12
        }

        /// <summary>
        /// Gratings of the grating controls report (REP 17), by their index.
        /// </summary>
        public enum GratingControls
        {
            ExcitationGrating1 = 0,
            ExcitationGrating2 = 1,
            EmissionGrating1 = 2,
            EmissionGrating2 = 3
        }

        /// <summary>
        /// Values of the temperature A/D offsets and limits report (REP 18), by their index.
        /// </summary>
        public enum MechAndElectParamsTemperatureADOffsetsLimits
        {
            TemperatureADOffset = 0,
            TemperatureADLowLimit = 1,
            TemperatureADHighLimit = 2
        }

        /// <summary>
        /// Heating elements of the heating elements report (REP 19), by their index.
        /// </summary>
        public enum TemperatureElements
        {
            Tray = 0,
            Top = 1,
            Bottom = 2
        }

        /// <summary>
        /// Values of the default plate parameters report (REP 20), by their index.
        /// </summary>
        public enum MechAndElectParamsDefaultPlateParams
        {
            DefaultPlateHeight = 0,
            DefaultPlateRowPitch = 1,
            DefaultPlateColumnPitch = 2
        }

        #endregion [Report enums]

        #region [Command handling]

        /// <summary>
        /// Converts command type to string
        /// </summary>
        /// <param name="commandType">Command type</param>
        /// <returns>Command type as string</returns>
        /// <exception cref="ArgumentException">The command type has no mnemonic.</exception>
        public static String CommandTypeToString(CommandType commandType)
        {
            String mnemonic;
            if (!Mnemonics.TryGetValue(commandType, out mnemonic))
            {
                throw new ArgumentException("No command string for " + commandType, "commandType");
            }
            return mnemonic;
        }

        /// <summary>
        /// Translates the provided string command value into its corresponding command type.
        /// </summary>
        /// <param name="command">Command as string.</param>
        /// <returns>The command type corresponding to the given command string.</returns>
        /// <exception cref="ArgumentException">The command is not recognized.</exception>
        public static CommandType StringToCommandType(String command)
        {
            foreach (var mnemonic in Mnemonics)
            {
                if (mnemonic.Value == command)
                {
                    return mnemonic.Key;
                }
            }
            throw new ArgumentException("Unknown command " + command, "command");
        }

        /// <summary>
        /// Determines whether the given command type is information-only.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <returns><c>true</c> for the status lines that the reader sends on its own; otherwise <c>false</c>.</returns>
        public static Boolean IsInformationOnly(CommandType commandType)
        {
            return commandType == CommandType.StatusReporting;
        }

        /// <summary>
        /// Determines whether the given command type is data carrying.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <returns><c>true</c> if the data lines of the command carry data; otherwise <c>false</c>.</returns>
        public static Boolean IsDataCarryingCommand(CommandType commandType)
        {
            switch (commandType)
            {
                case CommandType.Version:
                case CommandType.Report:
                case CommandType.GetUserDefinedParameters:
                case CommandType.Measure:
                case CommandType.MeasureMTP:
                case CommandType.AutoMeasure:
                case CommandType.Dispense:
                    return true;
                default:
                    return false;
            }
        }

        #endregion [Command handling]

        #region [Connection and reports]

        /// <summary>
        /// Format the "Get version" command.
        /// </summary>
        /// <param name="commandType">Get version command type.</param>
        /// <param name="commandString">Get version command string.</param>
        public static void ParseCmdGetVersion(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.Version, out commandType, out commandString);
        }

        /// <summary>
        /// Format the "Set date and time" command.
        /// </summary>
        /// <param name="dateTime">Date and time to set.</param>
        /// <param name="commandType">Set date and time command type.</param>
        /// <param name="commandString">Set date and time command string.</param>
        public static void ParseCmdSetDateTime(DateTime dateTime, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.SetDateTime, out commandType, out commandString, ToInstrumentDateTime(dateTime));
        }

        /// <summary>
        /// Format the "Set temperature" command.
        /// </summary>
        /// <param name="temperature">Incubator temperature in degrees.</param>
        /// <param name="interval">Interval of the temperature reports.</param>
        /// <param name="commandType">Set temperature command type.</param>
        /// <param name="commandString">Set temperature command string.</param>
        public static void ParseCmdSetTemperature(Double temperature, TimeSpan interval, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.SetTemperature, out commandType, out commandString, temperature.ToString("0.0", CultureInfo.InvariantCulture), (UInt32)interval.TotalSeconds);
        }

        /// <summary>
        /// Format the "Stop temperature monitoring" command.
        /// </summary>
        /// <param name="temperature">Temperature in tenths of a degree, 0 for none.</param>
        /// <param name="commandType">Stop temperature monitoring command type.</param>
        /// <param name="commandString">Stop temperature monitoring command string.</param>
        public static void ParseCmdStopTemperatureMonitoring(UInt32 temperature, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.StopTemperatureMonitoring, out commandType, out commandString, temperature);
        }

        /// <summary>
        /// Format the "Lumino module calibration" command.
        /// </summary>
        /// <param name="commandType">Lumino module calibration command type.</param>
        /// <param name="commandString">Lumino module calibration command string.</param>
        public static void ParseCmdLuminomoduleCalibration(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.LuminoModuleCalibration, out commandType, out commandString);
        }

        /// <summary>
        /// Format the request of the saved configuration, which holds the available measurement methods.
        /// </summary>
        /// <param name="commandType">Report request command type.</param>
        /// <param name="commandString">Report request command string.</param>
        public static void ParseCmdGetAvailableMeasurementMethods(out CommandType commandType, out String commandString)
        {
            ParseCmdGetReport(Reports.SavedConfiguration, out commandType, out commandString);
        }

        /// <summary>
        /// Format the request of the dispenser reports.
        /// </summary>
        /// <param name="commandType">Report request command type.</param>
        /// <param name="commandString">Report request command string.</param>
        public static void ParseCmdGetDispenserReports(out CommandType commandType, out String commandString)
        {
            ParseCmdGetReport(Reports.Dispenser, out commandType, out commandString);
        }

        /// <summary>
        /// Format the request of the startup check report.
        /// </summary>
        /// <param name="commandType">Report request command type.</param>
        /// <param name="commandString">Report request command string.</param>
        public static void ParseCmdGetStartupStatus(out CommandType commandType, out String commandString)
        {
            ParseCmdGetReport(Reports.Startup, out commandType, out commandString);
        }

        /// <summary>
        /// Format the request of the result scaling factors.
        /// </summary>
        /// <param name="commandType">Report request command type.</param>
        /// <param name="commandString">Report request command string.</param>
        public static void ParseCmdGetResultScalingFactors(out CommandType commandType, out String commandString)
        {
            ParseCmdGetReport(Reports.ResultScalingFactors, out commandType, out commandString);
        }

        /// <summary>
        /// Format the request of the plate motor parameters.
        /// </summary>
        /// <param name="commandType">Report request command type.</param>
        /// <param name="commandString">Report request command string.</param>
        public static void ParseCmdGetMechAndElectParamsPlateMotors(out CommandType commandType, out String commandString)
        {
            ParseCmdGetReport(Reports.PlateMotors, out commandType, out commandString);
        }

        /// <summary>
        /// Format the request of the luminometric filters.
        /// </summary>
        /// <param name="commandType">Report request command type.</param>
        /// <param name="commandString">Report request command string.</param>
        public static void ParseCmdGetLuminometricFilters(out CommandType commandType, out String commandString)
        {
            ParseCmdGetReport(Reports.LATModuleUserFilter, out commandType, out commandString);
        }

        /// <summary>
        /// Format the request of the lumino report.
        /// </summary>
        /// <param name="commandType">Report request command type.</param>
        /// <param name="commandString">Report request command string.</param>
        public static void ParseCmdGetLuminoReport(out CommandType commandType, out String commandString)
        {
            ParseCmdGetReport(Reports.LuminoReport, out commandType, out commandString);
        }

        /// <summary>
        /// Format the request of a report.
        /// </summary>
        /// <param name="report">Report to request.</param>
        /// <param name="commandType">Report request command type.</param>
        /// <param name="commandString">Report request command string.</param>
        public static void ParseCmdGetReport(Reports report, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.UserDefinedParameter, out commandType, out commandString, (Int32)report);
        }

        /// <summary>
        /// Reads which report a report line belongs to.
        /// </summary>
        /// <param name="response">Report line "REP &lt;report&gt; ...".</param>
        /// <returns>The report.</returns>
        public static Reports GetReportFormat(String response)
        {
            return (Reports)Convert.ToInt32(response.Trim().Split(' ')[1]);
        }

        /// <summary>
        /// Parse the A/D converter position steps report.
        /// </summary>
        /// <param name="response">Report line.</param>
        /// <param name="values">Reported values.</param>
        public static void ParseReportMeasurementParamsADConverterPosSteps(String response, out List<String> values)
        {
            values = response.Trim().Split(' ').Skip(2).ToList();
        }

        /// <summary>
        /// Parse the reply of the "Get version" command.
        /// </summary>
        /// <param name="response">Reply line.</param>
        /// <param name="version">Firmware version.</param>
        /// <param name="serialNumber">Serial number of the reader.</param>
        /// <param name="plateTrayCode">Code of the plate tray.</param>
        public static void ParseRpyVersion(String response, out Version version, out String serialNumber, out UInt32 plateTrayCode)
        {
            var trimmedResponse = response.Trim().Split(' ');
            version = new Version(Convert.ToInt32(trimmedResponse[1]), Convert.ToInt32(trimmedResponse[2]), Convert.ToInt32(trimmedResponse[3]));
            serialNumber = FromInstrumentString(trimmedResponse[4]);
            plateTrayCode = Convert.ToUInt32(trimmedResponse[5]);
        }

        /// <summary>
        /// Parse a report line of one numbered item and its value: startup checks, plate motors, motor
        /// positions, calibration data and the other parameter tables.
        /// </summary>
        /// <param name="response">Report line.</param>
        /// <param name="item">Number of the item.</param>
        /// <param name="value">Value of the item.</param>
        public static void ParseReportItem(String response, out Int32 item, out String value)
        {
            var trimmedResponse = response.Trim().Split(' ');
            item = Convert.ToInt32(trimmedResponse[2]);
            value = FromInstrumentString(trimmedResponse[3]);
        }

        /// <summary>
        /// Parse a report line of a measurement method, a value and a date: result scaling factors and PMT voltages.
        /// </summary>
        /// <param name="response">Report line.</param>
        /// <param name="method">Measurement method.</param>
        /// <param name="value">Value.</param>
        /// <param name="date">Date the value was set.</param>
        public static void ParseReportMethodValue(String response, out MeasureMethod method, out Double value, out DateTime date)
        {
            var trimmedResponse = response.Trim().Split(' ');
            method = (MeasureMethod)Convert.ToInt32(trimmedResponse[2]);
            value = StringToFloat(trimmedResponse[3]);
            date = FromInstrumentDateTime(trimmedResponse[4] + " " + trimmedResponse[5]);
        }

        /// <summary>
        /// Parse a dispenser report.
        /// </summary>
        /// <param name="response">Report line.</param>
        /// <param name="dispenser">Dispenser parameters.</param>
        public static void ParseReportDispenser(String response, out DispenserProperties dispenser)
        {
            var values = response.Trim().Split(' ').Skip(2).Take(10).Select(value => Convert.ToInt32(value)).ToArray();
            dispenser = new DispenserProperties
            {
                Dispenser = values[0], Slope = values[1], StartSpeed = values[2], TopSpeed = values[3], AspirateSpeed = values[4],
                CutOffSpeed = values[5], SyringeSize = values[6], TipType = values[7], TipPosition = values[8], PullBackVolume = values[9],
                WhenSet = FromInstrumentDateTime(String.Join(" ", response.Trim().Split(' ').Skip(12)))
            };
        }

        /// <summary>
        /// Parse a grating control report.
        /// </summary>
        /// <param name="response">Report line.</param>
        /// <param name="grating">Grating.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="homeReference">Home reference.</param>
        /// <param name="constant">Constant.</param>
        public static void ParseReportGratingControl(String response, out GratingControls grating, out Int32 offset, out Int32 homeReference, out Int32 constant)
        {
            var trimmedResponse = response.Trim().Split(' ');
            grating = (GratingControls)Convert.ToInt32(trimmedResponse[2]);
            offset = Convert.ToInt32(trimmedResponse[3]);
            homeReference = Convert.ToInt32(trimmedResponse[4]);
            constant = Convert.ToInt32(trimmedResponse[5]);
        }

        /// <summary>
        /// Parse a heating element report.
        /// </summary>
        /// <param name="response">Report line.</param>
        /// <param name="element">Heating element.</param>
        /// <param name="heatingElement">Its parameters.</param>
        public static void ParseReportHeatingElement(String response, out TemperatureElements element, out HeatingElement heatingElement)
        {
            var trimmedResponse = response.Trim().Split(' ');
            element = (TemperatureElements)Convert.ToInt32(trimmedResponse[2]);
            heatingElement = new HeatingElement
            {
                Temperature = Convert.ToInt32(trimmedResponse[3]), Offset = Convert.ToInt32(trimmedResponse[4]), Slope = Convert.ToInt32(trimmedResponse[5]),
                SlopeStart = Convert.ToInt32(trimmedResponse[6]), LastChange = FromInstrumentDateTime(trimmedResponse[7] + " " + trimmedResponse[8])
            };
        }

        /// <summary>
        /// Parse the configuration report.
        /// </summary>
        /// <param name="response">Report line.</param>
        /// <param name="flashLampRelativeIntensity">Relative intensity of the flash lamp.</param>
        public static void ParseReportConfiguration(String response, out Single flashLampRelativeIntensity)
        {
            flashLampRelativeIntensity = StringToFloat(response.Trim().Split(' ')[2]);
        }

        #endregion [Connection and reports]

        #region [CONFIGURATION - User defined parameters]

        /// <summary>
        /// Format the "Get user defined parameters" command for the given parameter names.
        /// </summary>
        /// <param name="parameterNames">Names of the parameters to read.</param>
        /// <param name="commandType">Get user defined parameters command type.</param>
        /// <param name="commandString">Get user defined parameters command string.</param>
        public static void ParseCmdGetUserDefinedParameters(IEnumerable<String> parameterNames, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.GetUserDefinedParameters, out commandType, out commandString, parameterNames.Select(ToInstrumentString).ToArray());
        }

        /// <summary>
        /// Format the "Save user defined parameter" command.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        /// <param name="commandType">Save user defined parameter command type.</param>
        /// <param name="commandString">Save user defined parameter command string.</param>
        public static void ParseCmdSaveUserDefinedParameter(String name, String value, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.SaveUserDefinedParameter, out commandType, out commandString, ToInstrumentString(name), ToInstrumentString(value));
        }

        /// <summary>
        /// Parse the data lines of the "Get user defined parameters" command, each a name and a value.
        /// </summary>
        /// <param name="responses">Reply lines.</param>
        /// <param name="parameters">Parameter values by name.</param>
        public static void ParseResponseGetAllUserDefinedParameters(IEnumerable<String> responses, out IDictionary<String, String> parameters)
        {
            parameters = new Dictionary<String, String>();
            var mnemonic = CommandTypeToString(CommandType.GetUserDefinedParameters);
            foreach (var response in responses)
            {
                var trimmedResponse = response.Trim().Split(' ');
                if (trimmedResponse.Length == 3 && trimmedResponse[0] == mnemonic)
                {
                    parameters[FromInstrumentString(trimmedResponse[1])] = FromInstrumentString(trimmedResponse[2]);
                }
            }
        }

        #endregion [CONFIGURATION - User defined parameters]

        #region [Protocol steps]

        /// <summary>
        /// Formats of the measure replies, told apart by their number of fields.
        /// </summary>
        public enum MEAFormats
        {
            Unknown,
            NoOptional,
            RlEmW
        }

        /// <summary>
        /// Tells the format of a measure reply: NoOptional has 7 fields after the mnemonic, RlEmW 8.
        /// </summary>
        /// <param name="response">Reply line.</param>
        /// <returns>The format, or Unknown for any other line.</returns>
        public static MEAFormats GetMeasureResponseFormat(String response)
        {
            switch (response.Trim().Split(' ').Length - 1)
            {
                case 7:
                    return MEAFormats.NoOptional;
                case 8:
                    return MEAFormats.RlEmW;
                default:
                    return MEAFormats.Unknown;
            }
        }

        /// <summary>
        /// Parses a measure reply of the format NoOptional: over-range flag, value, relative time, y, x,
        /// instrument iteration, reference slot.
        /// </summary>
        public static void ParseRpyMeasureWithNoOptionalParameters(String response, out Boolean isOverRange, out Double dataValue, out UInt32 relativeMeasurementTime, out UInt32 yLoc, out UInt32 xLoc, out UInt32 instrumentIteration, out UInt32 refSlot)
        {
            String[] fields = response.Trim().Split(' ');
            isOverRange = fields[1] == "1";
            dataValue = Double.Parse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture);
            relativeMeasurementTime = Convert.ToUInt32(fields[3]);
            yLoc = Convert.ToUInt32(fields[4]);
            xLoc = Convert.ToUInt32(fields[5]);
            instrumentIteration = Convert.ToUInt32(fields[6]);
            refSlot = Convert.ToUInt32(fields[7]);
        }

        /// <summary>
        /// Parses a measure reply of the format RlEmW: saturated flag, value, time stamp, measurement, row,
        /// column, emission filter position, repetition.
        /// </summary>
        public static void ParseRpyMeasureWithEmissionWL(String response, out Boolean saturatedFlag, out Double value, out UInt32 timeStamp, out UInt32 measurement, out UInt32 row, out UInt32 column, out UInt32 well, out UInt32 repetition)
        {
            String[] fields = response.Trim().Split(' ');
            saturatedFlag = fields[1] == "1";
            value = Double.Parse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture);
            timeStamp = Convert.ToUInt32(fields[3]);
            measurement = Convert.ToUInt32(fields[4]);
            row = Convert.ToUInt32(fields[5]);
            column = Convert.ToUInt32(fields[6]);
            well = Convert.ToUInt32(fields[7]);
            repetition = Convert.ToUInt32(fields[8]);
        }

        /// <summary>
        /// Format the "Select lumino module filters" command: the positions in reading order.
        /// </summary>
        public static void ParseCmdSelectLuminoModuleFilters(IList<UInt32> filterPositions, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.LuminoModuleFilters, out commandType, out commandString, filterPositions.Cast<Object>().ToArray());
        }

        /// <summary>
        /// Format the "Select lumino module filters" command for reading without filters (position 0).
        /// </summary>
        public static void ParseCmdSetLuminoModuleNoFilters(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.LuminoModuleFilters, out commandType, out commandString, 0);
        }

        /// <summary>
        /// Format the "Set TRF timing parameters" command: delay and integration of each filter in turn.
        /// </summary>
        /// <returns><c>false</c> with the reason in errString when the command is longer than a single command may be.</returns>
        public static Boolean SetTRFTimingParameters(IEnumerable<Tuple<UInt32, UInt32>> timings, UInt32 singleCmdMaxLength, ref CommandType commandType, ref String commandString, ref String errString)
        {
            FormatCommand(CommandType.TRFTimings, out CommandType type, out String command, timings.SelectMany(t => new Object[] { t.Item1, t.Item2 }).ToArray());
            if (command.Length > singleCmdMaxLength)
            {
                errString = String.Format(CultureInfo.InvariantCulture, "The TRF timing command has {0} characters, more than the {1} of a single command", command.Length, singleCmdMaxLength);
                return false;
            }
            commandType = type;
            commandString = command;
            return true;
        }

        /// <summary>
        /// Format the "Set expanded dynamic range" command (SET 12 on/off).
        /// </summary>
        public static void SetExpandedDynamicRange(Boolean on, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.ExtendedDynamicRange, out commandType, out commandString, 12, on ? 1 : 0);
        }

        /// <summary>
        /// Format the "Set optical response correction" command (SET 10 on/off).
        /// </summary>
        public static void SetOpticalResponseCorrection(Boolean on, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.ExtendedDynamicRange, out commandType, out commandString, 10, on ? 1 : 0);
        }

        /// <summary>
        /// Format the "Set PMT voltage" command: the instrument sets the voltage it holds for the dynamic range.
        /// </summary>
        public static void ParseCmdSetPmtVoltage(Reader.Domain.LuminometricDynamicRangeType dynamicRange, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.PMTVoltage, out commandType, out commandString, (Int32)dynamicRange);
        }

        /// <summary>
        /// Format the "Shake" command.
        /// </summary>
        public static void ParseCmdShake(UInt32 shakeIndex, UInt32 onTime, UInt32 offTime, UInt16 amplitude, UInt16 frequencyHz, UInt32 mode, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.Shake, out commandType, out commandString, shakeIndex, onTime, offTime, amplitude, frequencyHz, mode);
        }

        /// <summary>
        /// Format the "Stop shake" command.
        /// </summary>
        public static void ParseCmdStopShake(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.StopShake, out commandType, out commandString);
        }

        /// <summary>
        /// Format the "Set plate move parameters" command.
        /// </summary>
        public static void SetPlateMoveParameters(UInt32 shakeType, UInt32 param2, UInt32 param3, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.PlateMoveParameters, out commandType, out commandString, shakeType, param2, param3);
        }

        /// <summary>
        /// Format the "Define plate" command; it also clears the measure points.
        /// </summary>
        public static void ParseCmdDefinePlate(PlateTemplateType plateType, UInt32 numberOfWells, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.DefinePlate, out commandType, out commandString, (Int32)plateType, numberOfWells);
        }

        /// <summary>
        /// Format the "Select measure points" command: x and y of each point, added to those selected.
        /// </summary>
        public static void ParseCmdSelectMeasurePoints(IEnumerable<Tuple<UInt32, UInt32>> points, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.MeasurePoints, out commandType, out commandString, points.SelectMany(p => new Object[] { p.Item1, p.Item2 }).ToArray());
        }

        /// <summary>
        /// Format the "Select measurement method" command.
        /// </summary>
        public static void ParseCmdSelectMeasurementMethod(MeasureMethod measureMethod, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.MeasurementMethod, out commandType, out commandString, (Int32)measureMethod);
        }

        /// <summary>
        /// Format the "Set measurement parameters" command: timer, sampling time, kinetic loops, readings per well.
        /// </summary>
        public static void ParseCmdSetMeasurementParameters(UInt32 timer, UInt64 samplingTime, UInt32 kineticLoops, UInt32 wellLoops, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.MeasurementParameters, out commandType, out commandString, timer, samplingTime, kineticLoops, wellLoops);
        }

        /// <summary>
        /// Format the "Settle delay" command: the instrument waits the time in milliseconds.
        /// </summary>
        public static void ParseCmdSettleDelay(TimeSpan delay, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.SettleDelay, out commandType, out commandString, (UInt32)delay.TotalMilliseconds);
        }

        /// <summary>
        /// Format the "Auto calibrate" command: on/off, then the methods it applies to (none: all).
        /// </summary>
        public static void ParseCmdAutoCalibrate(Boolean on, IEnumerable<MeasureMethod> measureMethods, out CommandType commandType, out String commandString)
        {
            var values = new List<Object> { on ? 1 : 0 };
            values.AddRange((measureMethods ?? Enumerable.Empty<MeasureMethod>()).Select(m => (Object)(Int32)m));
            FormatCommand(CommandType.AutoCalibrate, out commandType, out commandString, values.ToArray());
        }

        /// <summary>
        /// Format the "Set auto prime" command for the dispensers.
        /// </summary>
        public static void ParseCmdSetAutoPrime(IEnumerable<UInt32> dispensers, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.AutoPrime, out commandType, out commandString, dispensers.Cast<Object>().ToArray());
        }

        /// <summary>
        /// Format the "Set dispenser parameters" command: dispenser, volume, speed.
        /// </summary>
        public static void ParseCmdSetDispenserParameters(UInt32 dispenser, UInt32 volume, UInt32 speed, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.DispenserParameters, out commandType, out commandString, dispenser, volume, speed);
        }

        /// <summary>
        /// Format the "Select wavelengths" command: excitation and emission of each reading (0: none).
        /// </summary>
        public static void ParseCmdSelectWavelengths(IEnumerable<Tuple<Int32, Int32>> wavelengths, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.Wavelengths, out commandType, out commandString, wavelengths.SelectMany(w => new Object[] { w.Item1, w.Item2 }).ToArray());
        }

        /// <summary>
        /// Format the "Select spectrum" command: first, last and step of the scanned wavelength, and the fixed one (0: none).
        /// </summary>
        public static void ParseCmdSelectSpectrum(Int32 start, Int32 end, Int32 step, Int32 fixedWavelength, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.Spectrum, out commandType, out commandString, start, end, step, fixedWavelength);
        }

        /// <summary>
        /// Format the "Measure" command.
        /// </summary>
        public static void ParseCmdMeasure(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.Measure, out commandType, out commandString);
        }

        /// <summary>
        /// Format the "Dispense" command: dispenses with the dispenser parameters set.
        /// </summary>
        public static void ParseCmdDispense(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.Dispense, out commandType, out commandString);
        }

        /// <summary>
        /// Format the "Plate in" command.
        /// </summary>
        public static void ParseCmdPlateIn(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.PlateIn, out commandType, out commandString);
        }

        /// <summary>
        /// Format the "Plate out" command.
        /// </summary>
        public static void ParseCmdPlateOut(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.PlateOut, out commandType, out commandString);
        }

        /// <summary>
        /// Format the "User interaction" command: the instrument shows the message and waits for the user.
        /// </summary>
        public static void ParseCmdUserInteraction(String message, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.UserInteraction, out commandType, out commandString, ToInstrumentString(message ?? String.Empty));
        }

        /// <summary>
        /// Format the "Acknowledge errors" command.
        /// </summary>
        public static void ParseCmdErrorAcknowledge(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.ErrorAcknowledge, out commandType, out commandString);
        }

        /// <summary>
        /// Format the "Check errors" command.
        /// </summary>
        public static void ParseCmdCheckErrors(out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.CheckErrors, out commandType, out commandString);
        }

        /// <summary>
        /// Format the "Set status reporting" command.
        /// </summary>
        public static void ParseCmdSetStatusReporting(Boolean on, out CommandType commandType, out String commandString)
        {
            FormatCommand(CommandType.StatusReporting, out commandType, out commandString, on ? 1 : 0);
        }

        private static void FormatCommand(CommandType type, out CommandType commandType, out String commandString, params Object[] arguments)
        {
            commandType = type;
            commandString = FormatList(new Object[] { CommandTypeToString(type) }.Concat(arguments).ToArray(), ' '.ToString());
        }

        #endregion [Protocol steps]

        #region [Helpers]

        /// <summary>
        /// Joins the values in the invariant culture with the given separator.
        /// </summary>
        /// <param name="values">Values to join.</param>
        /// <param name="separator">Separator.</param>
        /// <returns>The joined values.</returns>
        public static String FormatList(Object[] values, String separator)
        {
            return String.Join(separator, values.Select(value => Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Converts a string to its instrument form, which holds no spaces.
        /// </summary>
        /// <param name="value">String to convert.</param>
        /// <returns>The instrument form.</returns>
        public static String ToInstrumentString(String value)
        {
            return Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Converts a string from its instrument form.
        /// </summary>
        /// <param name="value">Instrument form of the string.</param>
        /// <returns>The string.</returns>
        public static String FromInstrumentString(String value)
        {
            return Uri.UnescapeDataString(value);
        }

        /// <summary>
        /// Converts a date and time to its instrument form: a date token and a time token.
        /// </summary>
        /// <param name="value">Date and time.</param>
        /// <returns>The instrument form.</returns>
        public static String ToInstrumentDateTime(DateTime value)
        {
            return value.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a date and time from its instrument form.
        /// </summary>
        /// <param name="value">Date token and time token separated by a space.</param>
        /// <returns>The date and time.</returns>
        public static DateTime FromInstrumentDateTime(String value)
        {
            return DateTime.ParseExact(value, DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a float written in the invariant culture.
        /// </summary>
        /// <param name="value">Float as string.</param>
        /// <returns>The float.</returns>
        public static float StringToFloat(String value)
        {
            return Single.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        #endregion [Helpers]
    }
}
