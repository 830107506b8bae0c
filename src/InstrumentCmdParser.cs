using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument;

namespace Brimerel.MIP.Reader.Alpha.Instrument
{
    /// <summary>
    /// Class that implements generation of instruments commands and parsing its response.
    /// </summary>
    public class InstrumentCmdParser : Reader.VarioskanFlash.Instrument.InstrumentCmdParser
    {
        #region [Parameter]

        public const uint DisableGasControlValue = 0;

        public const uint DisableReportsValue = 0;

        public const uint AnyTechnologyValue = 0;

        // User defined parameters

        private const String PARAMETER_INSTALLED_LAT_LUMINO = "LATLuminoSN";
        /// <summary>
        /// These key strings are stored on the instrument as user defined parameters, so renaming
        /// one stops existing serial numbers from being found.
        /// </summary>
        private const String PARAMETER_INSTALLED_LAT_TRF = "LATTRFSN";
        private const String PARAMETER_INSTALLED_LAT_ALPHA = "LATAlphaSN";

        #endregion [Parameter]

        #region [Response]

        /// <summary>
        /// Parses intermediate response received after the dispense command has been started.
        /// </summary>
        /// <param name="response">Response to parse</param>
        /// <param name="dispenser">Number of dispenser he measure/dispense command was executed on.</param>
        /// <param name="refTime">Dispense/measure reference time in 10s of microseconds from the end of the first measurement cycle to the start of the dispense command execution.</param>
        /// <param name="row">Current row the dispense command is being executed on.</param>
        /// <param name="column">Current column the dispense command is being executed on.</param>
        /// <param name="end">Flag that is true in case the last intermediate response before the end response has been received.</param>
        public static void ParseRpyDispenseMeasureDispensing(String response, out UInt32 dispenser, out UInt32 refTime, out UInt32 row, out UInt32 column, out Boolean end)
        {
            // end is never set to true here, so callers cannot rely on it to detect the last
            // intermediate response.
            end = false;
            String[] trimmedResponse = response.Trim().Split(' ');
            // Tokens 0 and 1 are the reply header; the dispenser, reference time, row and column
            // follow at indexes 2-5, and a shorter reply throws.
            dispenser = Convert.ToUInt32(trimmedResponse[2]);
            refTime = Convert.ToUInt32(trimmedResponse[3]);
            row = Convert.ToUInt32(trimmedResponse[4]);
            column = Convert.ToUInt32(trimmedResponse[5]);
        }

        #endregion [Response]

        #region [Command handling]

        /// <summary>
        /// Converts command type to string
        /// </summary>
        /// <param name="commandType">Command type</param>
        /// <returns>Command type as string</returns>
        public static new String CommandTypeToString(CommandType commandType)
        {

            if (commandType == CommandType.GasControl)
            {
                return "GAS";
            }



            // Only gas control is added here; every other command type falls through to the base
            // class mapping.
            return VarioskanFlash.Instrument.InstrumentCmdParser.CommandTypeToString(commandType);
        }

        /// <summary>
        /// Translates the provided string command value into its corresponding command type.
        /// </summary>
        /// <param name="command">Command as string.</param>
        /// <returns>The command type corresponding to the given command string.</returns>
        /// <exception cref="ArgumentException">Exception that is thrown if the provided command cannot be recognized.</exception>
        public static new CommandType StringToCommandType(String command)
        {
            // Matching uses a prefix, so any token starting with "GAS" is treated as gas control
            // before the base class is asked. Another command name beginning with "GAS" would be
            // taken by this check.
            if (command.StartsWith(CommandTypeToString(CommandType.GasControl)))
            {
                return CommandType.GasControl;
            }



            return VarioskanFlash.Instrument.InstrumentCmdParser.StringToCommandType(command);
        }

        /// <summary>
        /// Parses response of the instrument.
        /// </summary>
        /// <param name="response"><c>String</c> that contains instrument response.</param>
        /// <param name="commandType">Command type of the response.</param>
        /// <param name="isInformationOnly">Flag that indicates information-only report.</param>
        /// <param name="hasData">Flag that indicates that the next response is data-carrying.</param>
        /// <param name="isExecuting">Flag that indicates that the command is currently executing.</param>
        /// <param name="isExecuted">Flag that indicates that the command has completed the execution.</param>
        /// <param name="isError">Flag that indicates that an error occured during execution of the command.</param>
        /// <param name="isWarning">Flag that indicates that a warning occured during execution of the command.</param>
        /// <param name="statusCode">Returned status code of the command.</param>
        public static new void ParseResponse(String response,
                                             out CommandType commandType,
                                             out Boolean isInformationOnly,
                                             out Boolean hasData,
                                             out Boolean isExecuting,
                                             out Boolean isExecuted,
                                             out Boolean isError,
                                             out Boolean isWarning,
                                             out UInt32 statusCode)
        {
            // Example for the first response of "DI 100 0 0 200 0 0 3 7 10000 0" execution:
            // DI
            //
            // Example for the final response of "DI 100 0 0 200 0 0 3 7 10000 0" execution:
            // DI END 0

            // Split response message into parts
            String[] trimmedResponse = response.Trim().Split(' ');

            commandType = StringToCommandType(trimmedResponse[0]);

            // Transition before execution
            if (trimmedResponse.Length == 1)
            {
                isInformationOnly = false;
                isExecuting = true;
                isExecuted = false;
                isError = false;
                isWarning = false;
                statusCode = 0;
                hasData = false;

                return;
            }

            // Final report
            if ((trimmedResponse.Length == 3) && (trimmedResponse[1] == "END"))
            {
                isInformationOnly = false;
                isExecuting = false;
                isExecuted = true;
                hasData = false;
                // A non-numeric status makes Convert.ToUInt32 throw instead of reporting an error
                // status.
                statusCode = Convert.ToUInt32(trimmedResponse[2]);

                // Status 0 is success, 1-99 is an error and 100 or more is a warning.
                if (statusCode == 0)
                {
                    isError = false;
                    isWarning = false;
                }
                else if (statusCode < 100)
                {
                    isError = true;
                    isWarning = false;
                }
                else
                {
                    isError = false;
                    isWarning = true;
                }
            }
            else
            {
                isInformationOnly = IsInformationOnly(commandType);
                isExecuting = true;
                isExecuted = false;
                isError = false;
                isWarning = false;
                statusCode = 0;
                hasData = IsDataCarryingCommand(commandType);
            }
        }
        /// <summary>
        /// Determines whether the given command type is information-only.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <returns><c>true</c> if the command type is information-only; otherwise <c>false</c>.</returns>
        public static new Boolean IsInformationOnly(CommandType commandType)
        {
            return VarioskanFlash.Instrument.InstrumentCmdParser.IsInformationOnly(commandType);
        }

        /// <summary>
        /// Determines whether the given command type is data carrying.
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <returns><c>true</c> if the command type is data carrying; otherwise <c>false</c>.</returns>
        public static new Boolean IsDataCarryingCommand(CommandType commandType)
        {
            // Intermediate gas replies carry the measured oxygen and carbon dioxide values, so gas
            // control is reported as data carrying.
            if (commandType == CommandType.GasControl)
            {
                return true;
            }

            return VarioskanFlash.Instrument.InstrumentCmdParser.IsDataCarryingCommand(commandType);
        }


        #endregion [Command handling]

        #region [CONFIGURATION - Gas control]

        /// <summary>
        /// Format the "Get gas control status" command based on the given command type and values.
        /// </summary>
        /// <param name="commandType">Get gas control status command type.</param>
        /// <param name="commandString">Get gas control status command string.</param>
        public static void FormatGetGasControlStatusCommand(out CommandType commandType, //
                                                            out String commandString)
        {
            commandType = CommandType.GasControl;
            commandString = CommandTypeToString(commandType);
        }

        /// <summary>
        /// Format the "Set gas control parameters" command string based on the given command type and values.
        /// </summary>
        /// <param name="targetOxygen">Target oxygen value.</param>
        /// <param name="targetCarbonDioxide">Target carbon dioxide value.</param>
        /// <param name="disableReports">Disable reports after reaching target gas values.</param>
        /// <param name="commandType">Set gas control parameters command type.</param>
        /// <param name="commandString">Set gas control parameters command string.</param>
        public static void FormatSetGasControlParameters(UInt32 targetOxygen,
                                                         UInt32 targetCarbonDioxide,
                                                         Boolean disableReports,
                                                         out CommandType commandType,
                                                         out String commandString)
        {
            commandType = CommandType.GasControl;

            // Reports are disabled by sending an interval of DisableReportsValue (0) as a third
            // argument. The other branch sends only the two targets, leaving the interval at the
            // instrument's current setting.
            if (disableReports)
            {
                commandString = FormatGasCommand(targetOxygen, targetCarbonDioxide, DisableReportsValue);
            }
            else
            {
                commandString = FormatGasCommand(targetOxygen, targetCarbonDioxide);
            }
        }

        /// <summary>
        /// Format the "Set gas control parameters" command string based on the given command type and values.
        /// </summary>
        /// <param name="targetOxygen">Target oxygen value.</param>
        /// <param name="targetCarbonDioxide">Target carbon dioxide value.</param>
        /// <param name="reportInterval">Gas value report interval in 10ms.</param>
        /// <param name="commandType">Set gas control parameters command type.</param>
        /// <param name="commandString">Set gas control parameters command string.</param>
        public static void FormatSetGasControlParameters(UInt32 targetOxygen,
                                                        UInt32 targetCarbonDioxide,
                                                        TimeSpan reportInterval,
                                                        out CommandType commandType,
                                                        out String commandString)
        {
            // The instrument takes the report interval in units of 10 ms, so milliseconds are
            // divided by 10. For example, 1.5 s gives 1500 / 10 = 150. The cast truncates, so 25
            // ms becomes 2. A negative TimeSpan gives an unspecified UInt32 value rather than an
            // error.
            UInt32 reportIntervalValue = (UInt32)(reportInterval.TotalMilliseconds / 10);
            
            commandType = CommandType.GasControl;
            commandString = FormatGasCommand(targetOxygen, //
                                             targetCarbonDioxide, //
                                             reportIntervalValue);
        }

        /// <summary>
        /// Format the "Set gas control parameters" command string based on the given command type and values which sets all target values to zero.
        /// </summary>
        /// <param name="disableReports">Disable reports after reaching target gas values.</param>
        /// <param name="commandType">Stop gas control command type.</param>
        /// <param name="commandString">Stop gas control command string.</param>
        public static void FormatStopGasControl(Boolean disableReports, //
                                                out CommandType commandType,
                                                out String commandString)
        {
            // Stopping gas control sends both targets as DisableGasControlValue (0), so it is the
            // same command as setting the parameters with zero targets.
            FormatSetGasControlParameters(DisableGasControlValue, //
                                          DisableGasControlValue, //
                                          disableReports, //
                                          out commandType, //
                                          out commandString);
        }

        /// <summary>
        /// Format the "Set gas control parameters" command string based on the given command type and values which sets all target values to zero.
        /// </summary>
        /// <param name="reportInterval">Gas value report interval in 10ms.</param>
        /// <param name="commandType">Stop gas control command type.</param>
        /// <param name="commandString">Stop gas control command string.</param>
        public static void FormatStopGasControl(TimeSpan reportInterval,
                                                out CommandType commandType,
                                                out String commandString)
        {
            FormatSetGasControlParameters(DisableGasControlValue,  //
                                            DisableGasControlValue,  //
                                            reportInterval,  //
                                            out commandType,  //
                                            out commandString);
        }

        /// <summary>
        /// Parse gas values from response string.
        /// </summary>
        /// <param name="response">Response string to parse.</param>
        /// <param name="oxygen">Oxygen value.</param>
        /// <param name="carbonDioxide">Carbon dixoide value.</param>
        public static void ParseGasControlStatus(String response, //
                                                 out UInt32? oxygen,
                                                 out UInt32? carbonDioxide)
        {
            String[] trimmedResponse = response.Trim().Split(' ');
            
            // The oxygen value is expected at index 1 and carbon dioxide at index 2, straight
            // after the "GAS" token. A shorter reply throws IndexOutOfRangeException.
            oxygen = ParseGasValue(trimmedResponse[1]);
            carbonDioxide = ParseGasValue(trimmedResponse[2]);
        }

        /// <summary>
        /// Get gas percentages from raw gas report values.
        /// </summary>
        /// <param name="oxygenValue">Raw oxygen value.</param>
        /// <param name="carbonDioxideValue">Raw carbon dioxide value.</param>
        /// <param name="oxygenPercentage">Oxygen percentage value.</param>
        /// <param name="carbonDioxidePercentage">Carbon dioxide percentage value.</param>
        public static void GetGasControlStatus(UInt32? oxygenValue, //
                                        UInt32? carbonDioxideValue, //
                                        out decimal? oxygenPercentage,
                                        out decimal? carbonDioxidePercentage)
        {
            oxygenPercentage = ConvertToGasPercentage(oxygenValue);
            carbonDioxidePercentage = ConvertToGasPercentage(carbonDioxideValue);
        }

        #endregion [CONFIGURATION - Gas control]

        #region [CONFIGURATION - LAT - Filter setup]

        /// <summary>
        /// Format the "Define filter" command string based on the given command type and values.
        /// </summary>
        /// <param name="filterPosition">File position.</param>
        /// <param name="wavelength">Wavelength of the filter.</param>
        /// <param name="bandwidth">Bandwidth of the filter.</param>
        /// <param name="description">Description of the filter.</param>
        /// <param name="timestamp">Creation timestamp of the filter.</param>
        /// <param name="technology">Technology of the filter.</param>
        /// <param name="commandType">Define filter command type.</param>
        /// <param name="commandString">Define filter command string.</param>
        public static void FormatDefineFilterCommand(UInt32 filterPosition,
                                              UInt32 wavelength,
                                              UInt32 bandwidth,
                                              String description,
                                              DateTime timestamp,
                                              UInt32 technology,
                                              out CommandType commandType,
                                              out String commandString)
        {
            commandType = CommandType.LATModuleParameterConfigUser;
            commandString = FormatLfiCommand(filterPosition,
                                             wavelength,
                                             bandwidth,
                                             description,
                                             timestamp,
                                             technology);
        }

        /// <summary>
        /// Format the "Delete filter" command string based on the given command type and values.
        /// </summary>
        /// <param name="filterPosition">File position.</param>
        /// <param name="description">Description of the filter.</param>
        /// <param name="timestamp">Creation timestamp of the filter.</param>
        /// <param name="commandType">Define filter command type.</param>
        /// <param name="commandString">Define filter command string.</param>
        public static void FormatDeleteFilterCommand(UInt32 filterPosition,
                                              String description,
                                              DateTime timestamp,
                                              out CommandType commandType,
                                              out String commandString)
        {
            commandType = CommandType.LATModuleParameterConfigUser;
            // A filter is deleted by redefining its position with wavelength, bandwidth and
            // technology all set to 0. The description and timestamp are still sent.
            commandString = FormatLfiCommand(filterPosition,
                                             0,
                                             0,
                                             description,
                                             timestamp,
                                             0);
        }

        #endregion [CONFIGURATION - LAT - Filter setup]

        #region [BUFFER - LAT - Timing configurations]

        /// <summary>
        /// Format the "Set Alpha timing parameters" command string based on the given command type and values.
        /// </summary>
        /// <param name="excitationTime">Alpha timing excitation time.</param>
        /// <param name="delay">Alpha timing delay.</param>
        /// <param name="integrationTime">Alpha timing integration time.</param>
        /// <param name="commandType">Set Alpha timing parameters command type.</param>
        /// <param name="commandString">Set Alpha timing parameters command string.</param>
        public static void FormatSetAlphaTimingParametersCommand(TimeSpan excitationTime,
                                                          TimeSpan delay,
                                                          TimeSpan integrationTime,
                                                          out CommandType commandType,
                                                          out String commandString)
        {
            // The timing values are sent in whole milliseconds, and the casts truncate fractions,
            // so 2.7 ms is sent as 2. Negative TimeSpans give unspecified UInt32 values.
            UInt32 excitation = (UInt32)excitationTime.TotalMilliseconds;
            UInt32 del = (UInt32)delay.TotalMilliseconds;
            UInt32 integration = (UInt32)integrationTime.TotalMilliseconds;

            commandType = CommandType.ExtendedDynamicRange;
            // All three timing values go in one "13" sub-command of the extended dynamic range
            // command, in the order excitation, delay, integration.
            commandString = FormatSet13Command(excitation, del, integration);
        }

        /// <summary>
        /// Format the "Set automatic LAT module aperture" command string based on the given command type and values.
        /// </summary>
        /// <param name="commandType">Set automatic LAT module aperture command type.</param>
        /// <param name="commandString">Set automatic LAT module aperture command string.</param>
        public static void FormatSetAutomaticLatModuleApertureCommand(out CommandType commandType,
                                                               out String commandString)
        {
            commandType = CommandType.ExtendedDynamicRange;
            // An aperture of 0 selects automatic aperture, so 0 cannot also be used as a fixed
            // aperture value.
            commandString = FormatSet14Command(0);
        }

        /// <summary>
        /// Format the "Set LAT module aperture" command string based on the given command type and values.
        /// </summary>
        /// <param name="aperture">LAT module aperture.</param>
        /// <param name="commandType">Set LAT module aperture command type.</param>
        /// <param name="commandString">Set LAT module aperture command string.</param>
        public static void FormatSetLatModuleApertureCommand(Int32 aperture,
                                                             out CommandType commandType,
                                                             out String commandString)
        {
            commandType = CommandType.ExtendedDynamicRange;
            // A negative aperture is reinterpreted as a large UInt32 by this unchecked cast rather
            // than rejected.
            commandString = FormatSet14Command((UInt32)aperture);
        }
        #endregion [BUFFER - LAT - Timing configurations]

        #region [CONFIGURATION - User defined parameters]

        #region [CONFIGURATION - User defined parameters - Installed LAT_LUMINO]
        /// <summary>
        /// Parse the "Get installed LATLuminoSN" command based on the given command type and values.
        /// </summary>
        /// <param name="commandType">Get installed LATLuminoSN command type.</param>
        /// <param name="commandString">Get installed LATLuminoSN command string.</param>
        public static void ParseCmdGetInstalledLATLuminoSerialNumber(out CommandType commandType, out String commandString)
        {
            // The request asks for the single LATLuminoSN user defined parameter; the reply is
            // read by GetInstalledLATLuminoSerialNumber.
            VarioskanFlash.Instrument.InstrumentCmdParser.ParseCmdGetUserDefinedParameters(new List<String> { PARAMETER_INSTALLED_LAT_LUMINO }, out commandType, out commandString);
        }

        /// <summary>
        ///  Gets the installed LATLuminoSN.
        /// </summary>
        /// <param name="responses">Responses of the instrument with the serial number.</param>
        /// <param name="serialNumber">Serial number of the installed LATLuminoSN.</param>
        /// <param name="formatCheck">Flag if serial number is valid.</param>
        /// <returns>
        ///   <c>true</c> if LATLuminoSN is installed; otherwise, <c>false</c>.
        /// </returns>
        public static Boolean GetInstalledLATLuminoSerialNumber(IEnumerable<String> responses, out String serialNumber, out Boolean formatCheck)
        {
            // formatCheck is always false, because no format check is done on a module serial
            // number.
            formatCheck = false;
            // Nothing to check, this is the serial number of the module

            IDictionary<String, String> parameters;

            // The whole user defined parameter set is parsed, and the return value only tells
            // whether this module's key is present. When it is absent, serialNumber is null.
            ParseResponseGetAllUserDefinedParameters(responses, out parameters);
            return parameters.TryGetValue(PARAMETER_INSTALLED_LAT_LUMINO, out serialNumber);
        }

        /// <summary>
        /// Save LATLuminoSN serial number to memory
        /// </summary>
        /// <param name="serialNumber">Serial number of the LATLuminoSN</param>
        /// <param name="commandType">Command type to save serial number</param>
        /// <param name="commandString">Command string to save serial number</param>
        public static void ParseCmdSaveLATLuminoSerialNumber(String serialNumber, out CommandType commandType, out String commandString)
        {
            VarioskanFlash.Instrument.InstrumentCmdParser.ParseCmdSaveUserDefinedParameter(PARAMETER_INSTALLED_LAT_LUMINO, serialNumber, out commandType, out commandString);
        }

        #endregion [CONFIGURATION - User defined parameters - Installed LAT_LUMINO]


        #region [CONFIGURATION - User defined parameters - Installed LAT_TRF]
        /// <summary>
        /// Parse the "Get installed LATTRFSN" command based on the given command type and values.
        /// </summary>
        /// <param name="commandType">Get installed LATTRFSN command type.</param>
        /// <param name="commandString">Get installed LATTRFSN command string.</param>
        public static void ParseCmdGetInstalledLATTRFSerialNumber(out CommandType commandType, out String commandString)
        {
            // The request asks for the single LATTRFSN user defined parameter; the reply is read
            // by GetInstalledLATTRFSerialNumber.
            VarioskanFlash.Instrument.InstrumentCmdParser.ParseCmdGetUserDefinedParameters(new List<String> { PARAMETER_INSTALLED_LAT_TRF }, out commandType, out commandString);
        }

        /// <summary>
        /// Gets the installed LATTRFSN.
        /// </summary>
        /// <param name="responses">Responses of the instrument with the serial number.</param>
        /// <param name="serialNumber">Serial number of the installed LATTRFSN.</param>
        /// <param name="formatCheck">Flag if serial number is valid.</param>
        /// <returns>
        ///   <c>true</c> if LATTRFSN is installed; otherwise, <c>false</c>.
        /// </returns>
        public static Boolean GetInstalledLATTRFSerialNumber(IEnumerable<String> responses, out String serialNumber, out Boolean formatCheck)
        {
            formatCheck = false;
            // Nothing to check, this is the serial number of the module

            IDictionary<String, String> parameters;

            ParseResponseGetAllUserDefinedParameters(responses, out parameters);
            return parameters.TryGetValue(PARAMETER_INSTALLED_LAT_TRF, out serialNumber);
        }

        /// <summary>
        /// Save LATTRFSN serial number to memory
        /// </summary>
        /// <param name="serialNumber">Serial number of the LATTRFSN</param>
        /// <param name="commandType">Command type to save serial number</param>
        /// <param name="commandString">Command string to save serial number</param>
        public static void ParseCmdSaveLATTRFSerialNumber(String serialNumber, out CommandType commandType, out String commandString)
        {
            VarioskanFlash.Instrument.InstrumentCmdParser.ParseCmdSaveUserDefinedParameter(PARAMETER_INSTALLED_LAT_TRF, serialNumber, out commandType, out commandString);
        }

        #endregion [CONFIGURATION - User defined parameters - Installed LAT_TRF]



        #region [CONFIGURATION - User defined parameters - Installed LAT_ALPHA]
        /// <summary>
        /// Parse the "Get installed LATAlphaSN" command based on the given command type and values.
        /// </summary>
        /// <param name="commandType">Get installed LATAlphaSN command type.</param>
        /// <param name="commandString">Get installed LATAlphaSN command string.</param>
        public static void ParseCmdGetInstalledLATAlphaSerialNumber(out CommandType commandType, out String commandString)
        {
            // The request asks for the single LATAlphaSN user defined parameter; the reply is read
            // by GetInstalledLATAlphaSerialNumber.
            VarioskanFlash.Instrument.InstrumentCmdParser.ParseCmdGetUserDefinedParameters(new List<String> { PARAMETER_INSTALLED_LAT_ALPHA }, out commandType, out commandString);
        }

        /// <summary>
        /// Gets the installed LATAlphaSN.
        /// </summary>
        /// <param name="responses">Responses of the instrument with the serial number.</param>
        /// <param name="serialNumber">Serial number of the installed LATAlphaSN.</param>
        /// <param name="formatCheck">Flag if serial number is valid.</param>
        /// <returns>
        ///   <c>true</c> if LATAlphaSN is installed; otherwise, <c>false</c>.
        /// </returns>
        public static Boolean GetInstalledLATAlphaSerialNumber(IEnumerable<String> responses, out String serialNumber, out Boolean formatCheck)
        {
            formatCheck = false;
            // Nothing to check, this is the serial number of the module

            IDictionary<String, String> parameters;

            ParseResponseGetAllUserDefinedParameters(responses, out parameters);
            return parameters.TryGetValue(PARAMETER_INSTALLED_LAT_ALPHA, out serialNumber);
        }

        /// <summary>
        /// Save LATAlphaSN serial number to memory
        /// </summary>
        /// <param name="serialNumber">Serial number of the LATAlphaSN</param>
        /// <param name="commandType">Command type to save serial number</param>
        /// <param name="commandString">Command string to save serial number</param>
        public static void ParseCmdSaveLATAlphaSerialNumber(String serialNumber, out CommandType commandType, out String commandString)
        {
            VarioskanFlash.Instrument.InstrumentCmdParser.ParseCmdSaveUserDefinedParameter(PARAMETER_INSTALLED_LAT_ALPHA, serialNumber, out commandType, out commandString);
        }

        #endregion [CONFIGURATION - User defined parameters - Installed LAT_ALPHA]



        #endregion [CONFIGURATION - User defined parameters]

        #region [REPORTS]

        /// <summary>
        /// Parse a LAT module user filter report.
        /// </summary>
        /// <param name="response">Response string to parse.</param>
        /// <param name="filterPosition">Filter position.</param>
        /// <param name="wavelength">Wavelength.</param>
        /// <param name="bandwidth">Bandwidth.</param>
        /// <param name="description">Filter description.</param>
        /// <param name="timestamp">Filter timestamp.</param>
        /// <param name="technology">Filter technology.</param>
        public static void ParseReportLatModuleUserFilterResponse(String response, 
                                                                  out UInt32 filterPosition,
                                                                  out UInt32 wavelength,
                                                                  out UInt32 bandwidth,
                                                                  out String description,
                                                                  out DateTime timestamp,
                                                                  out UInt32 technology)
        {
            String[] trimmedResponse = response.Trim().Split(' ');
            
            filterPosition = Convert.ToUInt32(trimmedResponse[2]);
            wavelength = Convert.ToUInt32(trimmedResponse[3]);
            bandwidth = Convert.ToUInt32(trimmedResponse[4]);
            // FromInstrumentString reverses the ToInstrumentString encoding applied in
            // FormatLfiCommand.
            description = FromInstrumentString(trimmedResponse[5]);
            
            // The timestamp is two tokens, so it is rebuilt from indexes 6 and 7 and the
            // technology moves to index 8. The description at index 5 must therefore hold no
            // spaces, which ToInstrumentString is expected to ensure when the filter is defined.
            String timestampString = String.Format("{0} {1}", trimmedResponse[6], trimmedResponse[7]);
            timestamp = FromInstrumentDateTime(timestampString);
            technology = Convert.ToUInt32(trimmedResponse[8]);
        }

        /// <summary>
        /// Parse a report saved configuration.
        /// </summary>
        /// <param name="response">Response string to parse.</param>
        /// <param name="timestamp">Configuration timestamp.</param>
        /// <param name="features">Configuration features.</param>
        public static void ParseReportSavedConfiguration(String response, out DateTime timestamp, out IEnumerable<UInt32> features)
        {
            String[] trimmedResponse = response.Trim().Split(' ');

            // The instrument writes the timestamp as two space-separated tokens, so the split cuts
            // it in two. They are rejoined with one space before FromInstrumentDateTime parses
            // them.
            String timestampString = String.Format("{0} {1}", trimmedResponse[2], trimmedResponse[3]);
            timestamp = FromInstrumentDateTime(timestampString);

            var configurationFeatures = new List<UInt32>();
            // The first two tokens are the report header and the next two are the date and time,
            // so features start at index 4. None gives an empty list.
            foreach (var valueAsString in trimmedResponse.Skip(4))
            {
                configurationFeatures.Add(Convert.ToUInt32(valueAsString));
            }

            features = configurationFeatures;
        }

        /// <summary>
        /// Parse the "Get detcted configuration" command.
        /// </summary>
        /// <param name="commandType">Get detected configuration command type.</param>
        /// <param name="commandString">Get detected configuration command string.</param>
        public static void ParseCmdGetDetectedConfiguration(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.UserDefinedParameter;
            // The detected configuration request is the user defined parameter command with the
            // number 46. The other report requests in this region use 41-45 and 49, and that
            // number alone selects which report the instrument returns.
            commandString = String.Format("{0} {1}", CommandTypeToString(commandType), (int)Reports.DetectedConfiguration);
        }

        /// <summary>
        /// Parse the detected configuration report.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="features">Read features.</param>
        public static void ParseReportDetectedConfiguration(String response, out IEnumerable<UInt32> features)
        {
            String[] trimmedResponse = response.Trim().Split(' ');

            var configurationFeatures = new List<UInt32>();
            // Features start after the two-token report header. A reply of only the header yields
            // an empty list.
            foreach (var valueAsString in trimmedResponse.Skip(2))
            {
                configurationFeatures.Add(Convert.ToUInt32(valueAsString));
            }
            features = configurationFeatures;
        }

        /// <summary>
        /// Parse the reference photodiode spec.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="wlength">Sensitivity data: wave length.</param>
        /// <param name="intensity">Sensitivity data: intensity.</param>
        public static void ParseReportReferencePhotodiodeSpec(string response, out UInt32 wlength, out float intensity)
        {
            var trimmedResponse = response.Trim().Split(' ');

            wlength = Convert.ToUInt32(trimmedResponse[2]);
            intensity = StringToFloat(trimmedResponse[3]);
        }

        /// <summary>
        /// Defines the pmt linearity report wavelength.
        /// </summary>
        public enum ExpandedDynamicRangePMTVoltages
        {
            HighGainLinearity = 0, // High gain linearity
            MediumHighGainLinearity = 1, // Medium-high gain linearity
            MediumLowGainLinearity = 2, // Medium-low gain linearity
            LowGainLinearity = 3 // Low gain linearity
        }

        /// <summary>
        /// Parse the pmt linearity report wavelength.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="table">The voltage for which the dataset is for.</param>
        /// <param name="percent">Sensitivity data: percent.</param>
        /// <param name="value">Sensitivity data: value.</param>
        public static void ParseReportPmtLinearityCorrectionTables(string response, out ExpandedDynamicRangePMTVoltages table, out UInt32 percent, out float value)
        {
            var trimmedResponse = response.Trim().Split(' ');

            // The cast does not check the range: a table number above 3 gives an undefined enum
            // member rather than an error.
            table = (ExpandedDynamicRangePMTVoltages)Convert.ToUInt32(trimmedResponse[2]);
            percent = Convert.ToUInt32(trimmedResponse[3]);
            value = StringToFloat(trimmedResponse[4]);
        }

        public static void ParseReportBandwidthSelection(string response, out List<int> values)
        {
            var trimmedResponse = response.Trim().Split(' ');
            var result = new List<int>();

            // Values start at index 2, after the two leading tokens of the report. A reply with
            // only those two tokens yields an empty list.
            for (var i = 2; i < trimmedResponse.Length; i++)
            {
                // Each value is parsed as Int16 and then widened to int, so values outside
                // -32768..32767 throw.
                result.Add(Convert.ToInt16(trimmedResponse[i]));
            }
            values = result;
        }

        /// <summary>
        /// Defines the a/d converter measurement parameters report channel
        /// </summary>
        public enum MeasurementParamsADConverterSDmV
        {
            LATReferenceDetector = 0, // LAT Ref. Det.
            LATPMT = 1, // LAT PMT
            AnalogGND = 2, // Analog GND
            BelowPlateReferenceDetector = 3, // Below Plate Ref. Det.
            PhotoDetector = 4, // Photo Det.
            AbovePlateReferenceDetector = 5, // Above Plate Ref. Det.
            BaseModulePMT = 6 // Base Module PMT
        }

        /// <summary>
        /// Parse the a/d converter measurement parameters report.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="channel">A/D converter measurement channel.</param>
        /// <param name="noise">Noise of the measurement (V).</param>
        /// <param name="offset">Offset of the measurement (V).</param>
        public static void ParseReportMeasurementParamsADConverterSDmVSteps(string response, out MeasurementParamsADConverterSDmV channel, out float noise, out float offset)
        {
            var trimmedResponse = response.Trim().Split(' ');

            // The instrument numbers these channels from 1, but the enum starts at 0, so a reply
            // value of 1 maps to LATReferenceDetector. A reply value of 0 becomes -1, which is not
            // a defined member, and the cast does not throw.
            channel = (MeasurementParamsADConverterSDmV)(Convert.ToInt16(trimmedResponse[2]) - 1); // -1 to align with the zero-based enum values
            noise = StringToFloat(trimmedResponse[3]);
            offset = StringToFloat(trimmedResponse[4]);
        }

        /// <summary>
        /// Parse the "Get last success calibration phase" command.
        /// </summary>
        /// <param name="commandType">Get last success calibration phase command type.</param>
        /// <param name="commandString">Get last success calibration phase command string.</param>
        public static void ParseCmdLastSuccessCalibrationPhase(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.UserDefinedParameter;
            commandString = String.Format("{0} {1}", CommandTypeToString(commandType), (int)Reports.LastSuccessCalibrationPhase);
        }

        /// <summary>
        /// Parse the last success calibration phase report.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="lastExecutedPhase">Last successfully executed calibration phase.</param>
        public static void ParseReportLastSuccessCalibrationPhase(string response, out uint lastExecutedPhase)
        {
            var trimmedResponse = response.Trim().Split(' ');

            // The phase is parsed as UInt16, so a value over 65535 throws even though the out
            // parameter is a uint.
            lastExecutedPhase = Convert.ToUInt16(trimmedResponse[2]);
        }

        /// <summary>
        /// Parse the "Get sub-module information" command.
        /// </summary>
        /// <param name="commandType">Get sub-module information command type.</param>
        /// <param name="commandString">Get sub-module information command string.</param>
        public static void ParseCmdGetSubModuleInformation(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.UserDefinedParameter;
            commandString = String.Format("{0} {1}", CommandTypeToString(commandType), (int)Reports.SubModuleInformation);
        }

        /// <summary>
        /// Parse the sub-module information report.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="type">Sub-module data: type.</param>
        /// <param name="moduleInfo">Sub-module data: moduleInfo.</param>
        public static void ParseReportSubModuleInformation(string response, out UInt32 type, out List<String> moduleInfo)
        {
            var trimmedResponse = response.Trim().Split(' ');
            var list = new List<String>();

            // Convert.ToUInt16 limits the type to 0-65535 before it is widened to the UInt32 out
            // value.
            type = Convert.ToUInt16(trimmedResponse[2]);
            // As in the gas control report, index 2 has already been read, so this condition
            // always holds. Only the tokens from index 3 on become moduleInfo, and none gives an
            // empty list.
            if (trimmedResponse.Length > 2)
            {
                for (int i = 3; i < trimmedResponse.Length; i++)
                {
                    list.Add(trimmedResponse[i]);
                }
            }

            moduleInfo = list;
        }

        /// <summary>
        /// Parse the "Get flash dark corrections" command.
        /// </summary>
        /// <param name="commandType">Get flash dark corrections command type.</param>
        /// <param name="commandString">Get flash dark corrections command string.</param>
        public static void ParseCmdGetFlashDarkCorrections(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.UserDefinedParameter;
            commandString = String.Format("{0} {1}", CommandTypeToString(commandType), (int)Reports.FlashDarkCorrection);
        }

        /// <summary>
        /// Defines the a/d converter measurement parameters report channel
        /// </summary>
        public enum FlashDarkCorrections
        {
            LATReference = 1, // LAT reference
            LATPMTChannel = 2, // LAT PMT channel
            AnalogGround = 3, // Analogue ground
            BelowPlateRef = 4, // Below well plate reference
            PhotometerSensor = 5, // Photometer sensor
            AbovePlateRef = 6, // Above well plate reference          
            PMTChannel = 7 // PMT channel
        }

        /// <summary>
        /// Parse the flash dark corrections report.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="channel">Channel for dataset.</param>
        /// <param name="correction">Value of the channels dark correction.</param>
        public static void ParseReportFlashDarkCorrections(string response, out FlashDarkCorrections channel, out Int64 correction)
        {
            var trimmedResponse = response.Trim().Split(' ');

            // Unlike the A/D converter report, this enum is already 1-based, so the reply value is
            // cast without an offset. An out-of-range number gives an undefined member without
            // throwing.
            channel = (FlashDarkCorrections)Convert.ToInt16(trimmedResponse[2]);
            correction = Convert.ToInt64(trimmedResponse[3]);
        }

        /// <summary>
        /// Parse the "Get Alpha screen LED current" command.
        /// </summary>
        /// <param name="commandType">Get Alpha screen LED current command type.</param>
        /// <param name="commandString">Get Alpha screen LED current command string.</param>
        public static void ParseCmdGetAlphaScreenLEDCurrent(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.UserDefinedParameter;
            commandString = String.Format("{0} {1}", CommandTypeToString(commandType), (int)Reports.AlphaScreenLEDCurrent);
        }

        /// <summary>
        /// Parse the alpha screen led current report.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="ledCurrent">Read alpha screen led current.</param>
        public static void ParseReportAlphaScreenLEDCurrent(string response, out float ledCurrent)
        {
            var trimmedResponse = response.Trim().Split(' ');

            ledCurrent = StringToFloat(trimmedResponse[2]);
        }

        /// <summary>
        /// Parse the "Get last eight AD conversions" command.
        /// </summary>
        /// <param name="commandType">Get last eight AD conversions command type.</param>
        /// <param name="commandString">Get last eight AD conversions command string.</param>
        public static void ParseCmdGetLastEightADConversions(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.UserDefinedParameter;
            commandString = String.Format("{0} {1}", CommandTypeToString(commandType), (int)Reports.LastEightADConversions);
        }

        /// <summary>
        /// Parse the last eight ad conversions report.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="channel">Channel of the AD conversion.</param>
        /// <param name="gain">Gain of the AD conversion.</param>
        /// <param name="result">Result of the AD conversion.</param>
        public static void ParseReportLastEightADConversions(string response, out String channel, out UInt32 gain, out Int64 result)
        {
            // not able to do it with the split because the data string is messed up

            var indexOfChannel = response.IndexOf("Channel: "); // format is "Channel: x-xx Gain: x-xx AD result: x-xx"; x means number
            var indexOfGain = response.IndexOf(" Gain: ");
            var indexOfResult = response.IndexOf(" AD result: ");

            // The channel text runs from just after "Channel: " (9 characters) up to " Gain: ".
            // Example: for "REP 45 Channel: 1-02 Gain: 3 AD result: 450", the channel is "1-02".
            channel = response.Substring(indexOfChannel + 9, (indexOfGain - indexOfChannel - 9));
            // The gain starts 7 characters after indexOfGain and runs up to " AD result: ".
            // Convert.ToUInt16 throws if that text is not a number or is over 65535.
            gain = Convert.ToUInt16(response.Substring(indexOfGain + 7, (indexOfResult - 7 - indexOfGain)));
            // The result is everything after " AD result: " (12 characters) to the end of the
            // response, so any trailing text breaks Convert.ToInt64.
            result = Convert.ToInt64(response.Substring(indexOfResult + 12));
        }

        /// <summary>
        /// Parse the "Get gas control parameters" command.
        /// </summary>
        /// <param name="commandType">Get gas control parameters command type.</param>
        /// <param name="commandString">Get gas control parameters command string.</param>
        public static void ParseCmdGetGasControlParameters(out CommandType commandType, out String commandString)
        {
            commandType = CommandType.UserDefinedParameter;
            commandString = String.Format("{0} {1}", CommandTypeToString(commandType), (int)Reports.GasControlParameters);
        }

        /// <summary>
        /// Defines the different gas control sensor types
        /// </summary>
        public enum GasControlModuleTypes
        {
            CO2 = 0, // CO2/N2
            O2 = 1, // O2/N2
            N2 = 2  // Only N2
        }

        /// <summary>
        /// Parse the gas control parameters report.
        /// </summary>
        /// <param name="response">String to parse.</param>
        /// <param name="type">Type of the instrument had a gas control.</param>
        /// <param name="gasControls">List of gas control installed (index 0 - CH1, index 1 - CH2).</param>
        public static void ParseReportGasControlParameters(string response, out GasControlModuleTypes type, out List<Int32> gasControls)
        {
            var trimmedResponse = response.Trim().Split(' ');
            var list = new List<Int32>();

            // Values outside 0-2 give an undefined GasControlModuleTypes member without throwing.
            type = (GasControlModuleTypes)Convert.ToUInt16(trimmedResponse[2]);
            // This check is always true once index 2 has been read above, so the loop alone
            // decides what is collected. With no tokens after the type, the list stays empty.
            if (trimmedResponse.Length > 2)
            {
                for (int i = 3; i < trimmedResponse.Length; i++)
                {
                    list.Add(Convert.ToInt32(trimmedResponse[i]));
                }
            }

            gasControls = list;
        }


        #endregion [REPORTS]

        #region [Private helpers]

        /// <summary>
        /// Format the "Set gas control parameters" command based on the given command type and values.
        /// </summary>
        /// <param name="targetOxygen">Target oxygen value.</param>
        /// <param name="targetCarbonDioxide">Target carbon dioxide value.</param>
        private static String FormatGasCommand(UInt32 targetOxygen, UInt32 targetCarbonDioxide)
        {
            return FormatList(new Object[] { CommandTypeToString(CommandType.GasControl), targetOxygen, targetCarbonDioxide }, " ");
        }
        
        /// <summary>
        /// Format the "Set gas control parameters" command based on the given command type and values.
        /// </summary>
        /// <param name="targetOxygen">Target oxygen value.</param>
        /// <param name="targetCarbonDioxide">Target carbon dioxide value.</param>
        /// <param name="reportInterval">Gas value report interval in 10ms.</param>
        private static String FormatGasCommand(UInt32 targetOxygen,
                                               UInt32 targetCarbonDioxide,
                                               UInt32 reportInterval)
        {
            return FormatList(new Object[] { CommandTypeToString(CommandType.GasControl),
                                             targetOxygen,
                                             targetCarbonDioxide,
                                             reportInterval },
                              " ");
        }

        /// <summary>
        /// Parse a raw gas value.
        /// </summary>
        /// <param name="value">Raw gas value to parse.</param>
        /// <returns>Parsed gas value.</returns>
        private static UInt32? ParseGasValue(String value)
        {
            // The instrument reports "-" for a gas it cannot measure, and that maps to null. Any
            // other non-numeric text throws in Convert.ToUInt32.
            if (value != "-")
            {
                return Convert.ToUInt32(value);
            }

            return null;
        }

        /// <summary>
        /// Convert raw gas value to gas percentage.
        /// </summary>
        /// <param name="value">Raw gas value.</param>
        /// <returns>Percentage gas value.</returns>
        private static decimal? ConvertToGasPercentage(UInt32? value)
        {
            if (value != null)
            {
                // Raw gas values are in tenths of a percent, so a raw 205 gives 20.5 %. A null (a
                // "-" in the report) stays null rather than becoming 0.
                return (decimal)value / 10;
            }

            return null;
        }

        /// <summary>
        /// Format the "Define filter" command based on the given command type and values.
        /// </summary>
        /// <param name="filterPosition">File position.</param>
        /// <param name="wavelength">Wavelength of the filter.</param>
        /// <param name="bandwidth">Bandwidth of the filter.</param>
        /// <param name="description">Description of the filter.</param>
        /// <param name="timestamp">Creation timestamp of the filter.</param>
        /// <param name="technology">Technology of the filter.</param>
        private static String FormatLfiCommand(UInt32 filterPosition,
                                               UInt32 wavelength,
                                               UInt32 bandwidth,
                                               String description,
                                               DateTime timestamp,
                                               UInt32 technology)
        {
            // The field order here must match the order ParseReportLatModuleUserFilterResponse
            // reads back: position, wavelength, bandwidth, description, timestamp, technology.
            return FormatList(new Object[] { CommandTypeToString(CommandType.LATModuleParameterConfigUser), //
                                             filterPosition, //
                                             wavelength, //
                                             bandwidth, //
                                             ToInstrumentString(description), //
                                             ToInstrumentDateTime(timestamp), //
                                             technology },
                              " ");
        }

        /// <summary>
        /// Format the "Set Alpha timing parameters" command string based on the given command type and values.
        /// </summary>
        /// <param name="excitation">Alpha timing excitation time.</param>
        /// <param name="delay">Alpha timing delay.</param>
        /// <param name="integration">Alpha timing integration time.</param>
        private static String FormatSet13Command(UInt32 excitation,
                                                 UInt32 delay,
                                                 UInt32 integration)
        {
            return FormatList(new Object[] { CommandTypeToString(CommandType.ExtendedDynamicRange),
                                             13,
                                             excitation,
                                             delay,
                                             integration },
                              " ");
        }

        /// <summary>
        /// Format the "Set LAT module aperture" command based on the given command type and values.
        /// </summary>
        /// <param name="aperture">LAT module aperture.</param>
        private static String FormatSet14Command(UInt32 aperture)
        {
            return FormatList(new Object[] { CommandTypeToString(CommandType.ExtendedDynamicRange),
                                             14,
                                             aperture },
                              " ");
        }
        #endregion  [Private helpers]
    }
}
