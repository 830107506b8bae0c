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
