/*
 * Exercises the parser's static formatting and parsing of the reader's text protocol. Each Format
 * or ParseCmd method returns a command type and a command string through out parameters, and each
 * ParseReport or Get method splits a reply line into typed values. The Formatter delegate and the
 * Format helper let a test pass any formatter, check its command type and compare its text. The
 * round-trip checks feed a formatted command back through the matching report parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Xunit;
using Parser = Brimerel.MIP.Reader.Alpha.Instrument.InstrumentCmdParser;

namespace Brimerel.MIP.Reader.Alpha.Instrument.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Matches the out-parameter signature shared by the command formatters, so method groups
        /// and lambdas can both be passed to Format.
        /// </summary>
        private delegate void Formatter(out CommandType commandType, out string commandString);

        private static string Format(Formatter formatter, CommandType expectedType)
        {
            formatter(out var commandType, out var commandString);
            Assert.Equal(expectedType, commandType);
            return commandString;
        }

        [Fact]
        public void GasControlCommands()
        {
            Assert.Equal("GAS", Format(Parser.FormatGetGasControlStatusCommand, CommandType.GasControl));
            // The duration is written in hundredths of a second, so 1505 ms, which is 150.5
            // hundredths, appears as 150. In the bool overload, true appends a 0 and false appends
            // nothing.
            Assert.Equal("GAS 209 50 150", Format((out CommandType t, out string s) => Parser.FormatSetGasControlParameters(209, 50, TimeSpan.FromMilliseconds(1505), out t, out s), CommandType.GasControl));
            Assert.Equal("GAS 209 50 0", Format((out CommandType t, out string s) => Parser.FormatSetGasControlParameters(209, 50, true, out t, out s), CommandType.GasControl));
            Assert.Equal("GAS 209 50", Format((out CommandType t, out string s) => Parser.FormatSetGasControlParameters(209, 50, false, out t, out s), CommandType.GasControl));
            // Stopping with true writes every value as zero.
            Assert.Equal("GAS 0 0 0", Format((out CommandType t, out string s) => Parser.FormatStopGasControl(true, out t, out s), CommandType.GasControl));
        }

        [Fact]
        public void GasStatusReplyWithOneGasMissing()
        {
            // "-" stands for a missing gas. GetGasControlStatus divides the oxygen value by ten,
            // 209 to 20.9, and leaves the missing one null.
            Parser.ParseGasControlStatus("GAS 209 -", out var oxygen, out var carbonDioxide);
            Parser.GetGasControlStatus(oxygen, carbonDioxide, out var oxygenLevel, out var carbonDioxideLevel);
            Assert.Equal(20.9m, oxygenLevel);
            Assert.Null(carbonDioxideLevel);
        }

        [Fact]
        public void FilterDefinitionIsReadBackFromTheFilterReport()
        {
            var timestamp = new DateTime(2026, 1, 5, 10, 0, 0);
            // Technology 2 is the last argument. This define text is used only for the round trip
            // below.
            var define = Format((out CommandType t, out string s) => Parser.FormatDefineFilterCommand(3, 615, 10, "Eu emission", timestamp, 2, out t, out s), CommandType.LATModuleParameterConfigUser);
            // Deleting sends the same LFI line with wavelength, bandwidth and technology all zero,
            // and the description's space goes out as %20.
            Assert.Equal("LFI 3 0 0 Eu%20emission 2026-01-05 10:00:00 0", Format((out CommandType t, out string s) => Parser.FormatDeleteFilterCommand(3, "Eu emission", timestamp, out t, out s), CommandType.LATModuleParameterConfigUser));

            // Replacing the LFI mnemonic with "REP 7" turns the define command into a filter
            // report line. That line parses back to the same values, with %20 decoded to a space
            // and the numbers as uint.
            Parser.ParseReportLatModuleUserFilterResponse(define.Replace("LFI", "REP 7"), out var position, out var wavelength, out var bandwidth, out var description, out var readTimestamp, out var technology);
            Assert.Equal(new object[] { 3u, 615u, 10u, "Eu emission", timestamp, 2u }, new object[] { position, wavelength, bandwidth, description, readTimestamp, technology });
        }

        [Fact]
        public void AlphaTimingAndApertureCommands()
        {
            // Timing values go out as whole milliseconds, so 37.5 ms appears as 37.
            Assert.Equal("SET 13 180 37 220", Format((out CommandType t, out string s) => Parser.FormatSetAlphaTimingParametersCommand(TimeSpan.FromMilliseconds(180), TimeSpan.FromMilliseconds(37.5), TimeSpan.FromMilliseconds(220), out t, out s), CommandType.ExtendedDynamicRange));
            // Automatic aperture is written as aperture value 0.
            Assert.Equal("SET 14 0", Format(Parser.FormatSetAutomaticLatModuleApertureCommand, CommandType.ExtendedDynamicRange));
            Assert.Equal("SET 14 96", Format((out CommandType t, out string s) => Parser.FormatSetLatModuleApertureCommand(96, out t, out s), CommandType.ExtendedDynamicRange));
        }

        [Fact]
        public void LatModuleSerialNumbers()
        {
            Assert.Equal("UPG LATLuminoSN", Format(Parser.ParseCmdGetInstalledLATLuminoSerialNumber, CommandType.GetUserDefinedParameters));
            Assert.Equal("UPG LATTRFSN", Format(Parser.ParseCmdGetInstalledLATTRFSerialNumber, CommandType.GetUserDefinedParameters));
            Assert.Equal("UPG LATAlphaSN", Format(Parser.ParseCmdGetInstalledLATAlphaSerialNumber, CommandType.GetUserDefinedParameters));
            Assert.Equal("UPS LATLuminoSN L-1", Format((out CommandType t, out string s) => Parser.ParseCmdSaveLATLuminoSerialNumber("L-1", out t, out s), CommandType.SaveUserDefinedParameter));
            Assert.Equal("UPS LATTRFSN T-2", Format((out CommandType t, out string s) => Parser.ParseCmdSaveLATTRFSerialNumber("T-2", out t, out s), CommandType.SaveUserDefinedParameter));
            Assert.Equal("UPS LATAlphaSN A-3", Format((out CommandType t, out string s) => Parser.ParseCmdSaveLATAlphaSerialNumber("A-3", out t, out s), CommandType.SaveUserDefinedParameter));

            // The reply holds a header line, one parameter line and END 0, so only the TRF value
            // is present.
            var reply = new List<string> { "UPG", "UPG LATTRFSN T-2", "UPG END 0" };
            Assert.True(Parser.GetInstalledLATTRFSerialNumber(reply, out var trf, out _));
            Assert.Equal("T-2", trf);
            // A missing parameter yields false and a null value, not an exception.
            Assert.False(Parser.GetInstalledLATLuminoSerialNumber(reply, out var lumino, out _));
            Assert.Null(lumino);
            Assert.False(Parser.GetInstalledLATAlphaSerialNumber(reply, out _, out _));
        }

        /// <summary>
        /// A bare mnemonic means the command is executing, and values after it also set isData. END
        /// marks completion and carries a status code: in these cases 0 is plain success, 12 is an
        /// error and 150 is a warning.
        /// </summary>
        [Theory]
        [InlineData("GAS", false, false, true, false, false, false, 0u)]
        [InlineData("GAS 209 50", false, true, true, false, false, false, 0u)]
        [InlineData("GAS END 0", false, false, false, true, false, false, 0u)]
        [InlineData("GAS END 12", false, false, false, true, true, false, 12u)]
        [InlineData("GAS END 150", false, false, false, true, false, true, 150u)]
        public void ParseResponse(string response, bool informationOnly, bool hasData, bool executing, bool executed, bool error, bool warning, uint status)
        {
            Parser.ParseResponse(response, out var commandType, out var isInformationOnly, out var isData, out var isExecuting, out var isExecuted, out var isError, out var isWarning, out var statusCode);
            Assert.Equal(CommandType.GasControl, commandType);
            Assert.Equal(new object[] { informationOnly, hasData, executing, executed, error, warning, status },
                         new object[] { isInformationOnly, isData, isExecuting, isExecuted, isError, isWarning, statusCode });
        }

        [Fact]
        public void MnemonicsBothWays()
        {
            Assert.Equal("GAS", Parser.CommandTypeToString(CommandType.GasControl));
            Assert.Equal(CommandType.GasControl, Parser.StringToCommandType("GAS"));
            Assert.Equal(CommandType.Report, Parser.StringToCommandType("REP"));
            // An unknown mnemonic throws rather than mapping to a default type.
            Assert.Throws<ArgumentException>(() => Parser.StringToCommandType("XYZ"));
        }

        [Fact]
        public void ReportRequests()
        {
            var requests = new Formatter[] { Parser.ParseCmdLastSuccessCalibrationPhase, Parser.ParseCmdGetSubModuleInformation, Parser.ParseCmdGetFlashDarkCorrections,
                                             Parser.ParseCmdGetAlphaScreenLEDCurrent, Parser.ParseCmdGetLastEightADConversions, Parser.ParseCmdGetDetectedConfiguration, Parser.ParseCmdGetGasControlParameters };
            // Each report request is a UDP command with the report's number, listed here in the
            // same order as the formatters.
            Assert.Equal(new[] { "UDP 41", "UDP 42", "UDP 43", "UDP 44", "UDP 45", "UDP 46", "UDP 49" }, requests.Select(r => Format(r, CommandType.UserDefinedParameter)));
        }

        [Fact]
        public void ConfigurationReports()
        {
            // After "REP 2", the date and the time take two fields, and every remaining number is
            // returned as a feature.
            Parser.ParseReportSavedConfiguration("REP 2 2026-01-05 10:00:00 2 3 13", out var timestamp, out var features);
            Assert.Equal(new DateTime(2026, 1, 5, 10, 0, 0), timestamp);
            Assert.Equal(new uint[] { 2, 3, 13 }, features);
            Parser.ParseReportDetectedConfiguration("REP 46 5 15", out var detected);
            Assert.Equal(new uint[] { 5, 15 }, detected);
            // A detected-configuration report with no numbers gives an empty array, not null.
            Parser.ParseReportDetectedConfiguration("REP 46", out var none);
            Assert.Empty(none);
        }

        [Fact]
        public void MeasurementParameterReports()
        {
            Parser.ParseReportReferencePhotodiodeSpec("REP 21 680 0.95", out var wavelength, out var intensity);
            Assert.Equal((680u, 0.95f), (wavelength, intensity));
            Parser.ParseReportPmtLinearityCorrectionTables("REP 22 1 50 1.02", out var table, out var percent, out var value);
            // Table number 1 maps to MediumHighGainLinearity, and the percent and the value follow
            // it.
            Assert.Equal((Parser.ExpandedDynamicRangePMTVoltages.MediumHighGainLinearity, 50u, 1.02f), (table, percent, value));
            Parser.ParseReportBandwidthSelection("REP 14 3 -5 12", out var bandwidths);
            // Bandwidths are signed ints, so -5 is kept.
            Assert.Equal(new[] { 3, -5, 12 }, bandwidths);
            Parser.ParseReportMeasurementParamsADConverterSDmVSteps("REP 16 2 0.5 -1.25", out var channel, out var noise, out var offset);
            // Channel 2 maps to LATPMT, and the noise and offset values follow as floats.
            Assert.Equal((Parser.MeasurementParamsADConverterSDmV.LATPMT, 0.5f, -1.25f), (channel, noise, offset));
            Parser.ParseReportLastSuccessCalibrationPhase("REP 41 7", out var phase);
            Assert.Equal(7u, phase);
            Parser.ParseReportGasControlParameters("REP 49 1 5 10 20", out var gasType, out var gasControls);
            // Gas type 1 maps to O2, and the remaining numbers are the control values in order.
            Assert.Equal(Parser.GasControlModuleTypes.O2, gasType);
            Assert.Equal(new[] { 5, 10, 20 }, gasControls);
        }

        [Fact]
        public void ModuleReports()
        {
            Parser.ParseReportSubModuleInformation("REP 42 3 FW1.2 SN9", out var type, out var info);
            Assert.Equal(3u, type);
            // The fields after the module type come back as separate strings.
            Assert.Equal(new[] { "FW1.2", "SN9" }, info);
            Parser.ParseReportFlashDarkCorrections("REP 43 4 -120", out var channel, out var correction);
            // Channel 4 maps to BelowPlateRef, and corrections are longs that may be negative.
            Assert.Equal((Parser.FlashDarkCorrections.BelowPlateRef, -120L), (channel, correction));
            Parser.ParseReportAlphaScreenLEDCurrent("REP 44 12.5", out var ledCurrent);
            Assert.Equal(12.5f, ledCurrent);
            Parser.ParseReportLastEightADConversions("REP 45 Channel: 1-02 Gain: 3 AD result: 450", out var adChannel, out var gain, out var result);
            // The channel is kept as text, so "1-02" keeps its leading zero.
            Assert.Equal(("1-02", 3u, 450L), (adChannel, gain, result));
            // The same parser accepts the line without the "REP 45" prefix.
            Parser.ParseReportLastEightADConversions("Channel: 12-3 Gain: 1 AD result: -7", out adChannel, out _, out _);
            Assert.Equal("12-3", adChannel);
        }
    }
}
