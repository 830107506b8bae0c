/*
 * Drives the command mapper against a SimulatedReader and checks the command text it sends,
 * together with the instrument state and events that result. Create writes a temporary settings
 * file from the default one with chosen lines overridden, then builds the reader, Instrument and
 * CommandMapper and records every HandshakeDone and ProcedureDone event. Connect also runs the
 * handshake and clears the sent commands. Run clears them again, executes a command queue and
 * returns what was sent. Tests that override reply keys such as report.2, report.46, error.UDP or
 * error.LMC steer the handshake, disconnect and procedure chains into their other paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.Alpha.Domain;
using Brimerel.MIP.Reader.Alpha.Stubs;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument;
using Xunit;

namespace Brimerel.MIP.Reader.Alpha.Instrument.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Each Create call rebuilds these. xUnit makes a new ConnectionTests instance for every
        /// test, so no field carries over between tests.
        /// </summary>
        private SimulatedReader _reader;
        private Instrument _instrument;
        private CommandMapper _mapper;
        /// <summary>
        /// The handlers attached in Create fill this list. The handshake run by Connect lands here
        /// too, and the error-reply test relies on that.
        /// </summary>
        private readonly List<HandshakeDoneEventArgs> _handshakes = new List<HandshakeDoneEventArgs>();
        private readonly List<ProcedureEventArgs> _procedures = new List<ProcedureEventArgs>();

        /// <summary>Creates the reader from the default settings with the given lines replacing those of their keys.</summary>
        private void Create(params string[] settings)
        {
            // An override's key is the text before its first '=', trimmed, so "error.UDP = 12" has
            // the key "error.UDP".
            var keys = settings.Select(s => s.Split('=')[0].Trim()).ToList();
            var path = Path.GetTempFileName();
            // Default lines whose key matches an override are dropped and the overrides are
            // appended at the end, so an overridden key appears once, with the override's value. A
            // default line without '=' is kept unless its whole trimmed text equals an override
            // key.
            File.WriteAllLines(path, File.ReadAllLines("alpha-reader.settings").Where(l => !keys.Contains(l.Split('=')[0].Trim())).Concat(settings));
            _reader = new SimulatedReader(path);
            _instrument = new Instrument(_reader, null);
            // The handlers are attached before any command runs, so the handshake's own
            // HandshakeDone is captured.
            _instrument.HandshakeDone += (s, e) => _handshakes.Add(e);
            _instrument.ProcedureDone += (s, e) => _procedures.Add(e);
            _mapper = new CommandMapper(_instrument);
        }

        private void Connect(params string[] settings)
        {
            Create(settings);
            _mapper.Execute(_mapper.Handshake());
            // Clearing here leaves only the commands a test sends itself, while the handshake's
            // events stay in _handshakes and _procedures.
            _reader.Commands.Clear();
        }

        private List<string> Run(Queue<IInstrumentCommand> commands)
        {
            _reader.Commands.Clear();
            _mapper.Execute(commands);
            // ToList copies the log, so a later Clear by another Run or Connect does not empty the
            // returned list.
            return _reader.Commands.ToList();
        }

        [Fact]
        public void HandshakeReadsTheReaderAndEndsWithHandshakeDone()
        {
            Create();
            var commands = Run(_mapper.Handshake());

            // Any command starting with CLK is compared as bare "CLK", so whatever follows that
            // mnemonic does not affect the check. Every other command must match exactly and in
            // this order.
            Assert.Equal(new[] { "VER", "EAK", "CLK", "UDP 2", "UDP 46", "UDP 4", "UDP 3", "UDP 5", "UDP 6", "PMP 0 100 0", "STR 1", "UDP 7", "UPG LATLuminoSN", "UPG LATTRFSN", "UPG LATAlphaSN", "UDP 8" },
                         commands.Select(c => c.StartsWith("CLK") ? "CLK" : c));
            var done = Assert.Single(_handshakes);
            Assert.True(done.Success && done.StartupSuccess);
            // StartupChecks stays null when startup succeeded, which matches the all-passed case
            // in InstrumentTests.
            Assert.Null(done.StartupChecks);
            Assert.Equal(InstrumentCompatibility.Supported, done.Compatibility);
            // These values come from the replies configured in alpha-reader.settings.
            Assert.Equal("SN1234", _instrument.SerialNumber);
            Assert.Contains(MeasureMethod.Alpha, _instrument.MeasurementMethods);
            Assert.True(_instrument.IsGasControlModuleInstalled && _instrument.IsTrfModuleDetected);
            Assert.Equal(2, _instrument.DispenserParameters.Count());
            Assert.Equal(3, _instrument.Filters.Count());
            Assert.Equal("LATT-0001", _instrument.LATTRFModuleSerialNumber);
            Assert.Equal(1.25, _instrument.LuminoScalingFactor);
            Assert.Equal(new DateTime(2026, 1, 5, 10, 0, 0), _instrument.LumiSensOffsetCalibrationDate);
        }

        [Fact]
        public void HandshakeWithoutLuminoModuleEndsOnceStatusReportingIsOn()
        {
            // Overriding report.2 changes the saved-configuration features. With this list the
            // handshake's last command is STR 1, so UDP 7, the three UPG reads and UDP 8 are not
            // sent, and the handshake still succeeds.
            Create("report.2 = 2026-01-05 10:00:00 0 13");
            Assert.Equal("STR 1", Run(_mapper.Handshake()).Last());
            Assert.True(Assert.Single(_handshakes).Success);
        }

        [Fact]
        public void HandshakeEndsAsFailedOnAnErrorReply()
        {
            // Every UDP command gets error 12 here. Connect still returns, and the handshake ends
            // with one failed event that carries that code.
            Connect("error.UDP = 12");
            var done = Assert.Single(_handshakes);
            Assert.False(done.Success);
            Assert.Equal(12, done.ErrorCode);
        }

        [Fact]
        public void HandshakeEndsAsFailedWhenTheReaderStopsAnswering()
        {
            Create();
            // With Answering off, only VER goes out. The handshake may end after Execute returns,
            // so the test waits up to 20 seconds for HandshakeDone.
            _reader.Answering = false;
            var ended = new ManualResetEventSlim();
            // This handler is attached after Create's handler, so by the time ended is set the
            // event has already been added to _handshakes.
            _instrument.HandshakeDone += (s, e) => ended.Set();
            _mapper.Execute(_mapper.Handshake());
            Assert.Equal(new[] { "VER" }, _reader.Commands);
            Assert.True(ended.Wait(TimeSpan.FromSeconds(20)));
            // A handshake that ends for lack of replies reports NotSupported as well as failure.
            Assert.Equal((false, InstrumentCompatibility.NotSupported), (_handshakes.Single().Success, _handshakes.Single().Compatibility));
        }

        [Fact]
        public void ConfigurationWithAnUnknownFeatureIsRefused()
        {
            Create("report.2 = 2026-01-05 10:00:00 2 16");
            // With the features "2 16" the exception escapes Execute itself rather than arriving
            // through an event.
            Assert.Throws<ArgumentOutOfRangeException>(() => _mapper.Execute(_mapper.Handshake()));
        }

        [Theory]
        [InlineData(200, 50, "GAS 200 50 6000")]
        [InlineData(null, null, "GAS 0 0 0")]
        public void RestoreAfterConnect(int? oxygen, int? carbonDioxide, string gasCommand)
        {
            Connect();
            // Temperatures are held in tenths of a degree, so 370 goes out as "TMP 37.0 60".
            _instrument.IncubatorSetTemperature = 370;
            _instrument.GasControlTargetOxygenLevel = oxygen;
            _instrument.GasControlTargetCarbonDioxideLevel = carbonDioxide;
            // When both gas targets are null, the restore still sends "GAS 0 0 0" rather than
            // leaving the gas command out.
            Assert.Equal(new[] { "TMP 37.0 60", gasCommand }, Run(_mapper.PostHandshakeCommands()));
        }

        [Theory]
        [InlineData(false, "GAS 200 0 0")]
        [InlineData(true, "GAS 0 0 0")]
        public void Disconnect(bool isAppShutdown, string gasCommand)
        {
            Connect();
            _instrument.TakingCommands = true;
            _instrument.GasControlTargetOxygenLevel = 200;
            // The sequence is the same for both arguments except for the gas command. A plain
            // disconnect keeps the 200 oxygen target followed by zeros, while an application
            // shutdown sends all zeros. No incubator temperature is set in this test, and TMS
            // carries 0.
            Assert.Equal(new[] { "PMP 0 100 0", "STR 0", "TMS 0", gasCommand }, Run(_mapper.Byebye(isAppShutdown)));
            Assert.False(_instrument.TakingCommands);
        }

        [Fact]
        public void DisconnectWithoutGasControlStopsTakingCommandsAfterTheTemperature()
        {
            // With these saved and detected configuration overrides, the disconnect sends no GAS
            // command and ends at TMS. TMS carries the set temperature as stored, 370.
            Connect("report.2 = 2026-01-05 10:00:00 2", "report.46 = 2");
            _instrument.TakingCommands = true;
            _instrument.IncubatorSetTemperature = 370;
            Assert.Equal(new[] { "PMP 0 100 0", "STR 0", "TMS 370" }, Run(_mapper.Byebye()));
            Assert.False(_instrument.TakingCommands);
        }

        [Fact]
        public void MovePlateToDefaultPosition()
        {
            Connect();
            Assert.Equal(new[] { "PMP 0 100 0" }, Run(_mapper.GetPlateMoveToDefault()));
        }

        [Fact]
        public void DefineFilters()
        {
            Connect();
            var time = new DateTime(2026, 2, 1, 8, 0, 0);
            var procedure = new DefineFiltersProcedure
            {
                Deleted = new[] { new FilterDefinition { FilterPosition = 2, Description = "Eu665", TimeStamp = time } },
                Added = new[] { new FilterDefinition { FilterPosition = 4, Wavelength = 520, Bandwidth = 20, Description = "Green 520", TimeStamp = time } }
            };
            // A deleted filter is sent with zero wavelength and bandwidth, and spaces in a
            // description go out as %20. UDP 7 follows the edits.
            Assert.Equal(new[] { "LFI 2 0 0 Eu665 2026-02-01 08:00:00 0", "LFI 4 520 20 Green%20520 2026-02-01 08:00:00 0", "UDP 7" }, Run(_mapper.ExecuteInstrumentProcedure(procedure)));
            // The handshake gave three filters. Removing position 2 and adding 4 leaves positions
            // 1, 3 and 4.
            Assert.Equal(new[] { 1, 3, 4 }, _instrument.Filters.Select(f => f.Position));
            // The name read back has its space restored.
            Assert.Equal("Green 520", _instrument.Filters.Last().Name);
            Assert.False(Assert.Single(_procedures).IsError);
        }

        [Theory]
        [InlineData(200, 50, new[] { "GAS 200 50 6000", "PIN" })]
        [InlineData(null, null, new[] { "GAS 0 0 0" })]
        public void UpdateGasTargets(int? oxygen, int? carbonDioxide, string[] expected)
        {
            Connect();
            var procedure = new ExtraDataUpdateProcedure { GasControlOxygenLevel = oxygen, GasControlCarbonDioxideLevel = carbonDioxide };
            // Setting targets sends PIN after GAS, while clearing them sends only "GAS 0 0 0".
            // Either way the new oxygen target is stored, and one GasControlParameterUpdate event
            // is raised.
            Assert.Equal(expected, Run(_mapper.ExecuteInstrumentProcedure(procedure)));
            Assert.Equal(oxygen, _instrument.GasControlTargetOxygenLevel);
            Assert.Equal(InstrumentAsyncProcedures.GasControlParameterUpdate, Assert.Single(_procedures).Procedure);
        }

        [Fact]
        public void CalibrateLatModule()
        {
            Connect();
            var procedure = new LATModuleCalibrationProcedure { LATLuminoSerialNumber = "L-9", LATTRFSerialNumber = "T-9", LATAlphaSerialNumber = "A-9" };
            // LMC and UDP 2 come first. Each serial number is then saved with UPS and read back
            // with UPG before the next one, and UDP 7 and UDP 8 come last.
            Assert.Equal(new[] { "LMC", "UDP 2", "UPS LATLuminoSN L-9", "UPG LATLuminoSN", "UPS LATTRFSN T-9", "UPG LATTRFSN", "UPS LATAlphaSN A-9", "UPG LATAlphaSN", "UDP 7", "UDP 8" },
                         Run(_mapper.ExecuteInstrumentProcedure(procedure)));
            Assert.Equal(new[] { "L-9", "T-9", "A-9" }, new[] { _instrument.LATLuminoModuleSerialNumber, _instrument.LATTRFModuleSerialNumber, _instrument.LATAlphaModuleSerialNumber });
            Assert.False(Assert.Single(_procedures).IsError);
        }

        [Fact]
        public void CalibrationErrorStopsTheChain()
        {
            // error.LMC makes the first command fail, so nothing after LMC is sent. The procedure
            // ends with IsError, code 7 and a non-empty message.
            Connect("error.LMC = 7");
            Assert.Equal(new[] { "LMC" }, Run(_mapper.ExecuteInstrumentProcedure(new LATModuleCalibrationProcedure())));
            var done = Assert.Single(_procedures);
            Assert.Equal((true, 7), (done.IsError, done.CompletionStatusCode));
            Assert.NotEmpty(done.ErrorMessage);
        }

        [Fact]
        public void CalibrationWithoutLuminoModuleEndsWithCode32()
        {
            // With a feature list of just 0, the chain stops right after UDP 2 and the procedure
            // ends as an error with code 32.
            Connect("report.2 = 2026-01-05 10:00:00 0");
            Assert.Equal(new[] { "LMC", "UDP 2" }, Run(_mapper.ExecuteInstrumentProcedure(new LATModuleCalibrationProcedure())));
            Assert.Equal((true, 32), (_procedures.Single().IsError, _procedures.Single().CompletionStatusCode));
        }

        [Fact]
        public void ReadReports()
        {
            Connect();
            var kinds = new[] { ReportType.GeneralMeasurementReport, ReportType.FactoryCalibrationReport, ReportType.DynamicRange, ReportType.AlphaScreen };
            var commands = Run(_mapper.ExecuteInstrumentProcedure(new GetReportsProcedure(kinds)));

            // The four requested report kinds expand into this fixed run of UDP requests. The
            // resulting ReportDatas come back in the requested kind order, each with at least one
            // section.
            Assert.Equal(new[] { "UDP 44", "UDP 7", "UDP 1", "UDP 42", "UDP 3", "UDP 11", "UDP 12", "UDP 13", "UDP 14", "UDP 15", "UDP 16", "UDP 41", "UDP 49",
                                 "UDP 21", "UDP 22", "UDP 6", "UDP 17", "UDP 18", "UDP 19", "UDP 20", "UDP 43", "UDP 45" }, commands);
            var done = _procedures.Single(p => p.Procedure == InstrumentAsyncProcedures.ReadReports);
            Assert.Equal(kinds, done.ReportDatas.Select(r => r.ReportType));
            Assert.All(done.ReportDatas, r => Assert.NotEmpty(r.Sections));
        }

        [Theory]
        [InlineData("GAS 209 -", 20.9, null, "20.9 -")]
        [InlineData("GAS - -", null, null, null)]
        public void GasLevels(string reply, double? oxygen, double? carbonDioxide, string runLog)
        {
            // HandleResponse needs no handshake, so Create alone is enough here.
            Create();
            // "209" becomes 20.9 and "-" becomes a null level. The run-log message repeats the
            // levels as "20.9 -", and when both are "-" there is no run log at all.
            var response = _mapper.HandleResponse(reply);
            Assert.Equal((decimal?)oxygen, response.OxygenLevel);
            Assert.Equal((decimal?)carbonDioxide, response.CarbonDioxideLevel);
            Assert.Equal(runLog, response.RunLogData?.Message);
        }
    }
}
