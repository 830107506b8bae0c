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
            { CommandType.CheckErrors, "ERR" }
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
            commandType = CommandType.Version;
            commandString = CommandTypeToString(commandType);
        }

        /// <summary>
        /// Format the "Set date and time" command.
        /// </summary>
        /// <param name="dateTime">Date and time to set.</param>
        /// <param name="commandType">Set date and time command type.</param>
        /// <param name="commandString">Set date and time command string.</param>
        public static void ParseCmdSetDateTime(DateTime dateTime, out CommandType commandType, out String commandString)
        {
            commandType = CommandType.SetDateTime;
            commandString = FormatList(new Object[] { CommandTypeToString(commandType), ToInstrumentDateTime(dateTime) }, ' '.ToString());
        }

        /// <summary>
        /// Format the "Acknowledge errors" command.
        /// </summary>
        /// <param name="commandType">Acknowledge errors command type.</param>
        /// <param name="commandString">Acknowledge errors command string.</param>
        public static void ParseCmdErrorAcknowledge(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.ErrorAcknowledge;
            commandString = CommandTypeToString(commandType);
        }

        /// <summary>
        /// Format the "Set status reporting" command.
        /// </summary>
        /// <param name="on">Status reporting on or off.</param>
        /// <param name="commandType">Set status reporting command type.</param>
        /// <param name="commandString">Set status reporting command string.</param>
        public static void ParseCmdSetStatusReporting(Boolean on, out CommandType commandType, out String commandString)
        {
            commandType = CommandType.StatusReporting;
            commandString = FormatList(new Object[] { CommandTypeToString(commandType), on ? 1 : 0 }, ' '.ToString());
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
            commandType = CommandType.SetTemperature;
            commandString = FormatList(new Object[] { CommandTypeToString(commandType), temperature.ToString("0.0", CultureInfo.InvariantCulture), (UInt32)interval.TotalSeconds }, ' '.ToString());
        }

        /// <summary>
        /// Format the "Stop temperature monitoring" command.
        /// </summary>
        /// <param name="temperature">Temperature in tenths of a degree, 0 for none.</param>
        /// <param name="commandType">Stop temperature monitoring command type.</param>
        /// <param name="commandString">Stop temperature monitoring command string.</param>
        public static void ParseCmdStopTemperatureMonitoring(UInt32 temperature, out CommandType commandType, out String commandString)
        {
            commandType = CommandType.StopTemperatureMonitoring;
            commandString = FormatList(new Object[] { CommandTypeToString(commandType), temperature }, ' '.ToString());
        }

        /// <summary>
        /// Format the "Set plate move parameters" command.
        /// </summary>
        /// <param name="shakeType">Shaking while the plate moves.</param>
        /// <param name="speed">Plate speed in percent.</param>
        /// <param name="autoMove">Automatic plate movement.</param>
        /// <param name="commandType">Set plate move parameters command type.</param>
        /// <param name="commandString">Set plate move parameters command string.</param>
        public static void SetPlateMoveParameters(UInt32 shakeType, UInt32 speed, UInt32 autoMove, out CommandType commandType, out String commandString)
        {
            commandType = CommandType.PlateMoveParameters;
            commandString = FormatList(new Object[] { CommandTypeToString(commandType), shakeType, speed, autoMove }, ' '.ToString());
        }

        /// <summary>
        /// Format the "Lumino module calibration" command.
        /// </summary>
        /// <param name="commandType">Lumino module calibration command type.</param>
        /// <param name="commandString">Lumino module calibration command string.</param>
        public static void ParseCmdLuminomoduleCalibration(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.LuminoModuleCalibration;
            commandString = CommandTypeToString(commandType);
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
            commandType = CommandType.UserDefinedParameter;
            commandString = FormatList(new Object[] { CommandTypeToString(commandType), (Int32)report }, ' '.ToString());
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
            commandType = CommandType.GetUserDefinedParameters;
            var values = new List<Object> { CommandTypeToString(commandType) };
            values.AddRange(parameterNames.Select(ToInstrumentString));
            commandString = FormatList(values.ToArray(), ' '.ToString());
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
            commandType = CommandType.SaveUserDefinedParameter;
            commandString = FormatList(new Object[] { CommandTypeToString(commandType), ToInstrumentString(name), ToInstrumentString(value) }, ' '.ToString());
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
