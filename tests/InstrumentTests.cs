/*
 * Checks the Instrument's own bookkeeping with no reader attached. The tests cover how
 * GetInstrument turns measurement methods, LAT module serial numbers, filters, dispensers, gas
 * control and incubator settings into a platform Instrument with a module tree and extra settings.
 * They also cover what SetHandshakeDone reports for startup checks and firmware compatibility.
 * Make builds each instrument with firmware 1.0.25, plate tray code 3 and the given methods, and
 * Named looks up modules by name in the first two levels of that tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Alpha.Instrument.Resources;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument;
using Xunit;
using M = Brimerel.MIP.Platform.Domain.MeasureMethod;
using PlatformDomain = Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Alpha.Instrument.Tests
{
    public class InstrumentTests
    {
        internal static Instrument Make(params M[] methods)
        {
            // A null reader is enough because these tests send no commands. Version 1.0.25 sits
            // exactly on the compatibility threshold tested below.
            var instrument = new Instrument(null, null) { SerialNumber = "SN1", MajorVersion = 1, MinorVersion = 0, Build = 25, PlateTrayCode = 3 };
            instrument.AddMeasurementMethods(methods);
            return instrument;
        }

        /// <summary>
        /// Named searches the top-level modules and their direct children only, so a module nested
        /// deeper would not be found.
        /// </summary>
        private static IEnumerable<InstrumentModule> Named(PlatformDomain.Instrument d, string name) =>
            d.InstrumentModules.Concat(d.InstrumentModules.SelectMany(m => m.InstrumentModules)).Where(m => m.Name == name);

        [Fact]
        public void GetInstrumentDescribesTheConfiguredModules()
        {
            var instrument = Make(M.Luminescence, M.BottomFluorescence, M.ProgrammableTimeResolvedFluorescenceFilter7, M.Alpha);
            instrument.LATLuminoModuleSerialNumber = "L1"; instrument.LATTRFModuleSerialNumber = "T1"; instrument.LATAlphaModuleSerialNumber = "A1";
            instrument.LuminoModuleCalibrationDate = new DateTime(2024, 1, 2);
            instrument.AddFilter(2, "F", 615, 10, new DateTime(2024, 3, 4));
            instrument.AddDispenser(new DispenserProperties { Dispenser = 1, SyringeSize = 5 });
            instrument.AddDispenser(new DispenserProperties { Dispenser = 2 });
            instrument.LuminoScalingFactor = 1.5;
            instrument.LumiSensOffsetCalibrationDate = new DateTime(2024, 5, 6);

            var d = instrument.GetInstrument();

            Assert.Equal("SN1", d.SerialNumber);
            Assert.Equal(new short[] { 1, 0, 25 }, new[] { d.MajorVersion, d.MinorVersion, d.Build });
            // Top-level order: plate loader, dispenser, three optic units, then one Tip per added
            // dispenser.
            Assert.Equal(new[] { InstrumentModuleType.PlateLoader, InstrumentModuleType.Dispenser, InstrumentModuleType.OpticUnitModule, InstrumentModuleType.OpticUnitModule,
                InstrumentModuleType.OpticUnitModule, InstrumentModuleType.Tip, InstrumentModuleType.Tip }, d.InstrumentModules.Select(m => m.InstrumentModuleType));
            // The PlateTrayCode 3 set in Make shows up as the plate loader's adapter number.
            Assert.Equal(3, d.InstrumentModules.First().PlateAdapter.Number);
            var top = Named(d, "Top optics").Single();
            // Methods are not mapped to flags one by one. With these four methods, top optics gets
            // FI, UV, luminescence and PTRF filters 2 and 3, and bottom optics includes PTRF
            // filter 6.
            Assert.Equal(MeasurementMethods.FluorescenceIntensity | MeasurementMethods.UltravioletAbsorbance | MeasurementMethods.Luminescence
                | MeasurementMethods.ProgrammableTimeResolvedFluorescenceFilter2 | MeasurementMethods.ProgrammableTimeResolvedFluorescenceFilter3, top.MeasurementMethods);
            Assert.True(Named(d, "Bottom optics").Single().MeasurementMethods.HasFlag(MeasurementMethods.ProgrammableTimeResolvedFluorescenceFilter6));
            var lat = Named(d, "LAT module").Single();
            // The LAT module carries the Lumino serial number and calibration date. Its two
            // children carry the TRF and Alpha serial numbers, in that order.
            Assert.Equal(("L1", new DateTime(2024, 1, 2), false), (lat.SerialNumber, lat.CalibrationDate, lat.IsFromDetectionOnly));
            Assert.Equal(new[] { "T1", "A1" }, lat.InstrumentModules.Select(m => m.SerialNumber));
            var wheel = lat.FilterContainers.Single();
            // The wheel has 8 slots but lists only the one filter that was added.
            Assert.Equal((FilterContainerType.FilterWheel, 8), (wheel.Type, wheel.NumSlots));
            var filter = wheel.Filters.Single();
            Assert.Equal((2, "F", 615, 10), (filter.Position, filter.Name, filter.Wavelength, filter.Bandwidth));
            // Each Tip carries the number of the dispenser it was made for.
            Assert.Equal(new[] { 1, 2 }, d.InstrumentModules.Where(m => m.InstrumentModuleType == InstrumentModuleType.Tip).Select(m => m.Dispenser));
            // ExtraSettings reports the LumiSens offset calibration date as its alignment date.
            // Gas control is off because it was never set.
            Assert.Equal((1.5, new DateTime(2024, 5, 6), false), (d.ExtraSettings.LuminoScalingFactory, d.ExtraSettings.LuminoAlignmentDate, d.ExtraSettings.IsGasControlModuleInstalled));
        }

        [Fact]
        public void ModulesKnownOnlyFromDetectionHaveNoSerialNumber()
        {
            var instrument = Make();
            instrument.LATLuminoModuleSerialNumber = "L1";
            // The only methods here come from DetectedHardware. That gives a LAT module with no
            // serial number, even though LATLuminoModuleSerialNumber is set, and marks it and both
            // its children IsFromDetectionOnly.
            instrument.DetectedHardware = new HardwareInfo(new[] { M.Luminescence, M.ProgrammableTimeResolvedFluorescenceFilter2, M.Alpha }, false, false, false);

            var lat = Named(instrument.GetInstrument(), "LAT module").Single();

            Assert.Null(lat.SerialNumber);
            Assert.All(lat.InstrumentModules.Append(lat), m => Assert.True(m.IsFromDetectionOnly));
            Assert.Equal(2, lat.InstrumentModules.Count);
        }

        [Fact]
        public void TrfAndAlphaAppearOnlyUnderTheLatModule()
        {
            // Luminescence is absent and no serial numbers are set. The expected result has no
            // LAT, Alpha or TRF module in the first two levels, and top optics keeps only FI and
            // UV.
            var d = Make(M.ProgrammableTimeResolvedFluorescenceFilter7, M.Alpha).GetInstrument();

            Assert.Empty(Named(d, "LAT module").Concat(Named(d, "Alpha module")).Concat(Named(d, "TRF module")));
            Assert.Equal(MeasurementMethods.FluorescenceIntensity | MeasurementMethods.UltravioletAbsorbance, Named(d, "Top optics").Single().MeasurementMethods);
        }

        [Theory]
        [InlineData(true, 209, 50, 209, 50)]
        [InlineData(true, null, null, int.MinValue, int.MinValue)]
        [InlineData(false, 209, 50, 0, 0)]
        public void GasControlIsDescribedWithItsTargets(bool installed, int? o2, int? co2, int expectedO2, int expectedCo2)
        {
            var instrument = Make();
            instrument.IsGasControlModuleInstalled = installed;
            instrument.GasControlTargetOxygenLevel = o2;
            instrument.GasControlTargetCarbonDioxideLevel = co2;
            // For this instrument with no measurement methods, the factor of 2 still reads as 0 in
            // ExtraSettings, as the expected values below show.
            instrument.LuminoScalingFactor = 2;

            var d = instrument.GetInstrument();

            // A GasControl module is present exactly when IsGasControlModuleInstalled is true.
            Assert.Equal(installed, d.InstrumentModules.Any(m => m.InstrumentModuleType == InstrumentModuleType.GasControl));
            Assert.Equal((expectedO2, expectedCo2, installed, 0d), (d.ExtraSettings.GasControlOxygenLevel, d.ExtraSettings.GasControlCarbonDioxideLevel,
                d.ExtraSettings.IsGasControlModuleInstalled, d.ExtraSettings.LuminoScalingFactory));
        }

        [Theory]
        [InlineData(int.MinValue, 370, 370)]
        [InlineData(300, 370, 300)]
        [InlineData(int.MinValue, int.MinValue, int.MinValue)]
        public void IncubatorTemperatureComesFromTheStoredRecordWhenNoneIsSet(int set, int stored, int expected)
        {
            var instrument = Make();
            // int.MinValue means no set temperature, and then the stored record's value is used.
            // GetInstrument also writes that value back into the instrument, which the second
            // assertion checks. When both values are unset, the result stays int.MinValue.
            instrument.IncubatorSetTemperature = set;
            instrument.InstrumentFromDb = new PlatformDomain.Instrument { IncubatorSetTemperature = stored };

            Assert.Equal(expected, instrument.GetInstrument().IncubatorSetTemperature);
            Assert.Equal(expected, instrument.IncubatorSetTemperature);
        }

        private static HandshakeDoneEventArgs Handshake(Instrument instrument)
        {
            HandshakeDoneEventArgs result = null;
            instrument.HandshakeDone += (s, e) => result = e;
            // The event must fire synchronously inside SetHandshakeDone, or result would still be
            // null when returned.
            instrument.SetHandshakeDone(true, false, 0, null);
            return result;
        }

        [Fact]
        public void HandshakeWithAllChecksPassedHasNoCheckList()
        {
            var instrument = Make();
            instrument.AddStartupCheck(0, CheckStatus.Passed);
            instrument.AddStartupCheck(1, CheckStatus.Passed);

            var result = Handshake(instrument);

            // When every check passed, StartupChecks is null and the instrument starts taking
            // commands.
            Assert.True(result.Success && result.StartupSuccess && instrument.TakingCommands);
            Assert.Null(result.StartupChecks);
        }

        [Fact]
        public void HandshakeWithAFailedCheckReportsEveryCheckButItemZero()
        {
            var instrument = Make();
            instrument.AddStartupCheck(0, CheckStatus.Failed);
            instrument.AddStartupCheck(1, CheckStatus.Failed);
            instrument.AddStartupCheck(40, CheckStatus.Passed);

            var result = Handshake(instrument);

            Assert.False(result.StartupSuccess);
            // Once any check fails, every check except id 0 is listed, passed ones included. An id
            // with no resource text of its own, such as 40, gets the UnknownItem format with the
            // id filled in.
            Assert.Equal(new[] { (1, CheckStatus.Failed, VarioskanLux_Instrument.StartupStatus_Item_1), (40, CheckStatus.Passed, string.Format(VarioskanLux_Instrument.StartupStatus_UnknownItem, 40)) },
                result.StartupChecks.Select(c => (c.Id, c.Status, c.Description)));
        }

        [Theory]
        [InlineData(1, 0, 24, InstrumentCompatibility.NotSupported)]
        [InlineData(1, 0, 25, InstrumentCompatibility.Supported)]
        [InlineData(1, 1, 0, InstrumentCompatibility.Supported)]
        [InlineData(0, 9, 99, InstrumentCompatibility.NotSupported)]
        public void HandshakeTellsCompatibilityAgainstFirmware1_00_25(int major, int minor, int build, InstrumentCompatibility expected)
        {
            var instrument = Make();
            instrument.MajorVersion = major; instrument.MinorVersion = minor; instrument.Build = build;

            // Major, minor and build are compared in turn against 1.0.25. So 1.0.24 is below,
            // 1.1.0 is above despite build 0, and 0.9.99 is below because its major is smaller.
            Assert.Equal(expected, Handshake(instrument).Compatibility);
        }

        [Theory]
        [InlineData(5, true, false, true, "AlphaMultimodeReader SN1: Error 5")]
        [InlineData(105, false, true, false, "Warning 105")]
        public void ErrorMessageNamesTheCodeAndItsKind(int code, bool isError, bool isWarning, bool prefix, string expected)
        {
            // With prefix set, the message starts with the instrument label and serial number and
            // a colon. The kind word comes from isError or isWarning.
            Assert.Equal(expected, Make().GetErrorMessage(code, isError, isWarning, prefix));
        }
    }
}
