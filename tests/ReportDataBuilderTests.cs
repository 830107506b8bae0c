/*
 * Checks the report data the Alpha reader's ReportDataBuilder produces for each ReportType, plus
 * one report from the base VarioskanFlash builder. Each test builds an instrument through
 * InstrumentTests.Make with a chosen set of measure methods, feeds raw values into the builder's
 * Add methods, calls BuildData, and looks up sections by their resource-string sub-header. The
 * theories run with and without an optional module (Alpha, gas control, luminometry). Each pair of
 * cases checks that the matching rows or sections appear in one case and are missing in the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument.Resources;
using Xunit;
using Lux = Brimerel.MIP.Reader.Alpha.Instrument.Resources.VarioskanLux_Instrument;
using M = Brimerel.MIP.Platform.Domain.MeasureMethod;
using P = Brimerel.MIP.Reader.Alpha.Instrument.InstrumentCmdParser;
using V = Brimerel.MIP.Reader.VarioskanFlash.Instrument.InstrumentCmdParser;

namespace Brimerel.MIP.Reader.Alpha.Instrument.Tests
{
    public class ReportDataBuilderTests
    {
        /// <summary>
        /// Returns the instrument together with its report generator, so a test can set module
        /// state on the instrument and feed values to the builder that reads it.
        /// </summary>
        private static (Instrument, ReportDataBuilder) Make(params M[] methods)
        {
            var instrument = InstrumentTests.Make(methods);
            // The cast expects the instrument's ReportGenerator to be the Alpha ReportDataBuilder.
            // Any other generator type makes every test fail here with an InvalidCastException.
            return (instrument, (ReportDataBuilder)instrument.ReportGenerator);
        }

        /// <summary>
        /// SingleOrDefault gives null when no section has the sub-header, which the gas-control
        /// assertions rely on with ?. It throws when two sections share a sub-header, so the lookup
        /// also checks that headers are unique.
        /// </summary>
        private static ReportSection Sub(ReportData data, string subHeader) => data.Sections.SingleOrDefault(s => s.SubHeader == subHeader);

        [Fact]
        public void PrefaceNamesTheInstrument()
        {
            var (_, builder) = Make();

            // The preface must contain exactly one section. Single throws if the builder adds
            // another.
            var data = builder.BuildData(ReportType.Preface).Sections.Single().Data;

            // Values are compared in order: reader name, serial number, firmware version, then a
            // fourth item, all coming from the InstrumentTests fixture.
            Assert.Equal(new[] { "Alpha multimode reader", "SN1", "1.00.25", "3" }, data.Values);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GeneralListsMethodsLatDataAndDispensers(bool alpha)
        {
            // FluorescenceKinetic is installed in both cases but is expected nowhere in the method
            // list. Only Alpha differs between the two cases.
            var (instrument, builder) = Make(alpha ? new[] { M.Luminescence, M.Transmission, M.FluorescenceKinetic, M.Alpha } : new[] { M.Luminescence, M.Transmission, M.FluorescenceKinetic });
            instrument.AddFilter(1, "F", 615, 10, DateTime.Now);
            instrument.LATLuminoModuleSerialNumber = "L1";
            instrument.AddDispenser(new DispenserProperties { Dispenser = 1 });
            instrument.AddDispenser(new DispenserProperties { Dispenser = 2 });
            builder.AddSubModuleInfo(1, new List<string> { "v1", "s1" });
            builder.AddSubModuleInfo(9, new List<string> { "v9" });
            builder.AddResultScalingFactor(M.Luminescence, 1.5, DateTime.Now);

            var data = builder.BuildData(ReportType.General);

            // Transmission is compared with its Lux resource text rather than a literal, while
            // Luminescence and Alpha are compared with plain strings.
            Assert.Equal(new[] { "Luminescence", Lux.ResourceManager.GetString("Transmission") }.Concat(alpha ? new[] { "Alpha" } : new string[0]), Sub(data, Vario_Instrument.REP_GeneralMeasumentMethodsHeader).Data.Keys);
            // The scaling factor for Luminescence must land in table row key 2, with 1.5 as its
            // first value. A different row layout would break this.
            Assert.Equal(("Luminescence", "1.5"), (Sub(data, Vario_Instrument.REP_GeneralResultScalingFactorsHeader).TableDatas[2].IdString, Sub(data, Vario_Instrument.REP_GeneralResultScalingFactorsHeader).TableDatas[2].Values[0]));
            // The AlphaScreen LED current line is expected in the light sources only when the
            // Alpha method is installed.
            Assert.Equal(alpha, Sub(data, Lux.REP_GeneralLightSourcesHeader).Data.ContainsKey(Lux.REP_GeneralAlphaScreenLedCurrent));
            // Filter 1 was added with name F, 615 and 10, and the first three table values must
            // match in that order. Any values after those are not checked.
            Assert.Equal(new[] { "F", "615", "10" }, Sub(data, Lux.REP_GeneralLATModuleFiltersHeader).TableDatas[1].Values.Take(3));
            var modules = Sub(data, Lux.REP_GeneralSubModuleInformationHeader).TableDatas;
            // Module 1 gets the dispenser 1 label with both strings. Module 9 has no label (null
            // IdString), and because only one string was given, its second value comes out as an
            // empty string.
            Assert.Equal(new[] { (Lux.REP_GeneralSubModuleDispenser1, "v1", "s1"), (null, "v9", "") }, modules.Values.Select(t => (t.IdString, t.Values[0], t.Values[1])));
            // Setting only the lumino serial number yields exactly one key, the luminescence
            // entry.
            Assert.Equal(new[] { Lux.REP_GeneralLuminescence }, Sub(data, Lux.REP_GeneralLATModuleSerialNumbersHeader).Data.Keys);
            // The last two sections must be the default dispenser parameters followed by a section
            // with an empty sub-header.
            Assert.Equal(new[] { Vario_Instrument.REP_GeneralDefaultDispenserParametersHeader, "" }, data.Sections.Skip(data.Sections.Count - 2).Select(s => s.SubHeader));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MeasurementParamsShowTheConverterTablesAndGasDataOnlyWithGasControl(bool gas)
        {
            var (instrument, builder) = Make();
            instrument.IsGasControlModuleInstalled = gas;
            // The target is stored as 209 and expected in the report as 20.9, using the current
            // culture's ToString so the decimal separator matches the builder's.
            instrument.GasControlTargetOxygenLevel = 209;
            builder.AddMeasurementParamsADConverter(3, 10, 20);
            builder.AddMeasurementParamsADConverterSDmV(P.MeasurementParamsADConverterSDmV.LATPMT, 0.5f, 1.5f);
            builder.AddMeasurementParamsBandwidthSelection(V.MeasurementParamsBandwidthSelection.ExBW5narrowEmBW5, 7);
            builder.AddMeasurementParamsDynRangeVoltagesEmission(V.MeasurementParamsDynRangeVoltagesEmission.EmissionHighGain, 800);
            builder.AddGasControlParameter(P.GasControlModuleTypes.O2, new List<int> { 1, 2 });

            var data = builder.BuildData(ReportType.MeasurementParams);

            // Row key 3 holds only "10" and "20". Prepending the key lets the test compare the
            // whole added triple.
            Assert.Equal(new[] { "3", "10", "20" }, Sub(data, Vario_Instrument.REP_MeasurementParamsADConverterHeader).TableDatas[3].Values.Prepend("3"));
            Assert.Equal(Lux.LATPMT, Sub(data, Vario_Instrument.REP_MeasurementParamsADConverterSDmVHeader).TableDatas[1].IdString);
            Assert.Equal("7", Sub(data, Vario_Instrument.REP_MeasurementParamsBandwidthSelectionHeader).Data[Lux.ExBW5narrowEmBW5]);
            Assert.Equal("800", Sub(data, Vario_Instrument.REP_MeasurementParamsDynRangeVoltagesEmission).Data.Values.Single());
            // Without gas control, Sub returns null and ?. gives null, so the assertion also
            // proves the section is left out.
            Assert.Equal(gas ? 20.9.ToString() : null, Sub(data, Lux.REP_MeasurementParamsGasControlSettingsHeader)?.Data[Lux.REP_MeasurementParamsCurrentOxygenTarget]);
            // The O2 parameter list 1, 2 must become table row 1 with both values as text.
            Assert.Equal(gas ? new[] { "1", "2" } : null, Sub(data, Lux.REP_MeasurementParamsGasControlParamsHeader)?.TableDatas[1].Values);
        }

        [Fact]
        public void GraphicsShowThePhotodiodeAndPmtGraphsInOneSection()
        {
            var (_, builder) = Make();
            builder.AddRefChannelPhotodiodeRelativeSpec(400, 0.5f);
            builder.AddRefChannelPhotodiodeRelativeSpec(500, 1f);
            builder.AddPmtLinearityCorrectionTable(P.ExpandedDynamicRangePMTVoltages.MediumLowGainLinearity, 10, 1.5f);
            // Both PMT tables get the same point, so only the gain selector tells them apart. The
            // titles below show that each selector gets its own graph.
            builder.AddPmtLinearityCorrectionTable(P.ExpandedDynamicRangePMTVoltages.HighGainLinearity, 10, 1.5f);

            var graphs = builder.BuildData(ReportType.Graphics).Sections.Single().GraphDatas;

            // All three graphs must sit in one section, in the order photodiode, medium-low gain,
            // high gain.
            Assert.Equal(new[] { Lux.REP_ReferencePhotodiodeSpecTitle, Lux.REP_PMTMediumLowGainLinearityTitle, Lux.REP_PMTHighGainLinearityTitle }, graphs.Keys);
            // The photodiode graph's X values are the wavelengths in the order they were added.
            Assert.Equal(new[] { 400d, 500d }, graphs[Lux.REP_ReferencePhotodiodeSpecTitle].XValues);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MechanicalElectronicsParamsShowLuminoDataOnlyWithTheLuminoModule(bool lumino)
        {
            // An empty method array is used for the no-lumino case, so the module only counts as
            // present when Luminescence is installed.
            var (_, builder) = Make(lumino ? new[] { M.Luminescence } : new M[0]);
            // Every plate motor and every heating element is fed in, so the counts below come from
            // the builder's filtering and not from which inputs the test chose.
            foreach (V.PlateMotors motor in Enum.GetValues(typeof(V.PlateMotors)))
            {
                builder.AddMechAndElectParamsPlateMotor(motor, motor.ToString());
            }
            foreach (V.TemperatureElements element in Enum.GetValues(typeof(V.TemperatureElements)))
            {
                builder.AddMechAndElectParamsHeatingElement(element, new HeatingElement { Temperature = 370 });
            }
            foreach (P.FlashDarkCorrections channel in Enum.GetValues(typeof(P.FlashDarkCorrections)))
            {
                builder.AddFlashDarkCorrection(channel, 5);
            }
            builder.AddLastEightADConversion("2-01", 1, 100);
            builder.AddLastEightADConversion("1-01", 2, 200);

            var data = builder.BuildData(ReportType.MechanicalElectronicsParams);

            // Without the lumino module, three of the plate motor entries are left out (13 versus
            // 10).
            Assert.Equal(lumino ? 13 : 10, Sub(data, Vario_Instrument.REP_MechAndElectParamsPlateMotorsHeader).Data.Count);
            // Takes the heating header section and the two after it. The first two must contain a
            // " " key and the third must not.
            var heating = data.Sections.SkipWhile(s => s.SubHeader != Vario_Instrument.REP_MechAndElectParamsHeatingElementsHeader).Take(3);
            Assert.Equal(new[] { true, true, false }, heating.Select(s => s.Data.ContainsKey(" ")));
            Assert.Equal(lumino, Sub(data, Lux.REP_MechAndElectParamsFlashDarkCorrectionsHeader).Data.ContainsKey(Lux.LATPMTChannel));
            // The LATPMT channel is listed only with lumino, and the two extra entries bring the
            // flash dark count from 5 to 7.
            Assert.Equal(lumino ? 7 : 5, Sub(data, Lux.REP_MechAndElectParamsFlashDarkCorrectionsHeader).Data.Count);
            // Ordering by table key must put "2-01" before "1-01", so rows follow insertion order,
            // not the text order of their ids.
            Assert.Equal(new[] { "2-01", "1-01" }, Sub(data, Lux.REP_MechAndElectParamsLastEightADConversionsHeader).TableDatas.OrderBy(t => t.Key).Select(t => t.Value.IdString));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MotorPositionsShowTheLuminoMotorsOnlyWithTheLuminoModule(bool lumino)
        {
            var (_, builder) = Make(lumino ? new[] { M.Luminescence } : new M[0]);
            builder.AddActualMotorPosStep(V.ActualMotorPosSteps.PlateX, 1);
            builder.AddActualMotorPosStep(V.ActualMotorPosSteps.Dispenser1Y, 2);
            builder.AddActualMotorPosStep(V.ActualMotorPosSteps.LuminoMotorX, 3);

            var keys = builder.BuildData(ReportType.ActualMotorPosSteps).Sections.Single().Data.Keys;

            // Dispenser1Y is fed in but is expected in neither case. LuminoMotorX appears, under
            // its Lux resource name, only with the lumino module.
            Assert.Equal(new[] { Vario_Instrument.PlateX }.Concat(lumino ? new[] { Lux.ResourceManager.GetString("LuminoMotorX") } : new string[0]), keys);
        }

        [Fact]
        public void BaseGeneralListsTheStartupChecks()
        {
            // Uses the base VarioskanFlash builder directly rather than going through an
            // instrument's ReportGenerator.
            var builder = new VarioskanFlash.Instrument.ReportDataBuilder(InstrumentTests.Make());
            builder.AddStartupCheck(3, CheckStatus.Failed);

            // The base general report must have a single section whose table is keyed by check
            // number.
            var row = builder.BuildData(ReportType.General).Sections.Single().TableDatas[3];

            // The row text is built from the check number, and the status enum name is used as the
            // value.
            Assert.Equal(("Startup check 3", "Failed"), (row.IdString, row.Values.Single()));
        }
    }
}
