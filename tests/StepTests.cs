/*
 * Checks the command strings that ExecutableStepCreator builds for each protocol step type, and
 * how measurement steps parse "MEA" reply lines into IMeasurementData. Tests build a creator for a
 * given plate size and settle delay, turn a domain step into an executable step with CreateStep,
 * join its commands with "|" and compare the result to an expected string. Measurement replies are
 * fed back through HandleReply, which fills in MeasurementData on the Response. Other tests cover
 * protocol start and end, background shaking, splitting long point lists, and checking that the
 * MME method number agrees with GetMeasurementMethod.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Alpha.Domain;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Reader.Instrument;
using Xunit;

namespace Brimerel.MIP.Reader.Alpha.Instrument.Tests
{
    public class StepTests
    {
        /// <summary>
        /// Subclass used only to expose the protected GetMeasurementMethod, so the last test can
        /// compare it with the MME command a step emits.
        /// </summary>
        private class Creator : ExecutableStepCreator
        {
            public MeasureMethod Method(IProtocolStep step) => GetMeasurementMethod(step);
        }

        /// <summary>
        /// Kinetic loop stub with a fixed count of 4. The test passes it to CreateStep and expects
        /// that count in the MPA parameters.
        /// </summary>
        private class Loop : IKineticLoopStep
        {
            public uint Iterations => 4;
        }

        /// <summary>
        /// A 2×1 default plate gives the short point list "MPT 1 1 2 1" seen in most expected
        /// strings. With the default settle of 0, no leading DLY is emitted.
        /// </summary>
        private static Creator NewCreator(int columns = 2, int rows = 1, int settleMs = 0) => new Creator
        {
            PlateId = Guid.NewGuid(),
            PlateDimensions = new PlateDimensions(columns, rows),
            PlateAcceleration = 50,
            DefaultSettleDelay = TimeSpan.FromMilliseconds(settleMs)
        };

        /// <summary>
        /// Flattens the commands in order, so an expected string checks both the commands and their
        /// order.
        /// </summary>
        private static string Commands(IExecutableStep step) => string.Join("|", step.GetCommands().Select(c => c.CommandString));

        /// <summary>
        /// Asserts that the step accepted the reply before returning the parsed data, so a rejected
        /// line fails here and not at a later null access.
        /// </summary>
        private static IMeasurementData Reply(IExecutableStep step, string line)
        {
            var response = new Response { CommandType = CommandType.Measure, ResponseString = line };
            Assert.True(step.HandleReply(response));
            return response.MeasurementData;
        }

        /// <summary>
        /// The filters are listed with position 3 (620) before position 1 (460). The non-normal
        /// case expects "LMF 3 1", so the command keeps the list order.
        /// </summary>
        private static LuminometricMeasurementStep Lum(bool normal = false, LuminometricDynamicRangeType range = LuminometricDynamicRangeType.Extended, bool smaller = true) => new LuminometricMeasurementStep
        {
            Normal = normal,
            LuminoModuleDynamicRange = range,
            UseSmallerAperture = smaller,
            Filters = new List<LuminometricFilter> { new LuminometricFilter { FilterPosition = 3, Wavelength = 620 }, new LuminometricFilter { FilterPosition = 1, Wavelength = 460 } }
        };

        /// <summary>
        /// Builds pairs with filter positions starting at 4. Each pair's wavelength is 600 plus its
        /// position, so two pairs give 604 and 605.
        /// </summary>
        private static TRFFilterMeasurementStep Trf(int pairs, int delay) => new TRFFilterMeasurementStep
        {
            Filters = Enumerable.Range(4, pairs).Select(p => new TRFFilterPair { EmissionFilter = new TRFFilter { FilterPosition = p, Wavelength = 600 + p }, Delay = delay, Integration = 200 }).ToList()
        };

        private static IProtocolStep Domain(StepType type)
        {
            switch (type)
            {
                case StepType.LuminometricFilterMeasurement: return Lum();
                case StepType.TRFFilterMeasurement: return Trf(1, 400);
                // Only the Alpha step sets ExcitationTime, Delay and IntegrationTime. Its 180, 37
                // and 100 ms reappear as "SET 13 180 37 100".
                case StepType.AlphaFilterMeasurement: return new AlphaFilterMeasurementStep { UseSmallerAperture = false, ExcitationTime = TimeSpan.FromMilliseconds(180), Delay = TimeSpan.FromMilliseconds(37), IntegrationTime = TimeSpan.FromMilliseconds(100), Filters = new List<LuminometricFilter> { new LuminometricFilter { FilterPosition = 2, Wavelength = 570 } } };
                case StepType.FluorometricMultiWlMeasurement: return new FluorometricMeasurementStep(type) { Reading = ReadingType.Bottom, ExcitationWavelengths = { 485, 530 }, EmissionWavelengths = { 520, 590 } };
                case StepType.FluorometricSpectrumMeasurement: return new FluorometricMeasurementStep(type) { ExcitationWavelengths = { 485 }, StartWavelength = 500, EndWavelength = 520, StepSize = 10 };
                case StepType.TRFSpectrumMeasurement: return new TRFMeasurementStep { Reading = ReadingType.Bottom, ExcitationWavelengths = { 340 }, StartWavelength = 600, EndWavelength = 620, StepSize = 10 };
                case StepType.Shake: return new ShakeStep { Amplitude = 2, FrequencyRPM = 630, OnTime = 5, OffTime = 1, Mode = 1, Duration = TimeSpan.FromSeconds(3) };
                case StepType.UserInteraction: return new UserInteractionStep { Message = "Add reagent" };
                case StepType.Dispense: return new DispenseStep { Dispenser = 1, Volume = 50, Speed = 3 };
                case StepType.PlateIn:
                // Plate in and plate out need no parameters, so a bare ProtocolStep of that type
                // is enough.
                case StepType.PlateOut: return new ProtocolStep(type);
                // Every other step type, such as photometric or luminometric scanning, falls
                // through to one WavelengthMeasurementStep. Filter-style commands read the
                // excitation list and spectrum commands read the start, end and step.
                default: return new WavelengthMeasurementStep(type) { ExcitationWavelengths = { 450, 620 }, StartWavelength = 300, EndWavelength = 400, StepSize = 50 };
            }
        }

        [Theory]
        [InlineData(true, LuminometricDynamicRangeType.Extended, "LMF 0|SET 12 1|SET 14 96")]
        [InlineData(true, LuminometricDynamicRangeType.Normal, "LMF 0|SET 12 0|PMT 0|SET 14 96")]
        [InlineData(false, LuminometricDynamicRangeType.Extended, "LMF 3 1|SET 12 1|SET 14 96")]
        public void LuminescenceFilterMeasurementSelectsFiltersAndRangeAndReadsReplies(bool normal, LuminometricDynamicRangeType range, string optics)
        {
            var creator = NewCreator(settleMs: 100);
            var step = creator.CreateStep(Lum(normal, range), 3, 5);
            // A settle delay of 100 ms adds a leading "DLY 100". The optics part changes with
            // Normal and the dynamic range: the Normal range adds "PMT 0" and switches "SET 12"
            // from 1 to 0.
            Assert.Equal("DLY 100|PLA 0 2|MPT 1 1 2 1|MME 16|MPA 3 0 1 1|" + optics + "|MEA", Commands(step));

            var data = Reply(step, "MEA 1 1234.5 250 1 2 3 3");
            // The expected iteration is 8, which is the offset of 5 passed to CreateStep plus the
            // reply's 3. The emission of 620 is the wavelength Lum gives to filter position 3.
            Assert.Equal((true, 620, false, 1234.5, 250, 2, 1, 8), (data.Saturation, data.EmissionWavelength, data.NoFilterUsed, data.MeasurementValue, data.RelativeMeasurementTime, data.WellX, data.WellY, data.Iteration));
            Assert.Equal(creator.PlateId, data.PlateId);
            // A reply whose last two fields are zero must mark the result as taken without a
            // filter.
            Assert.True(Reply(step, "MEA 0 1 250 1 2 0 0").NoFilterUsed);
            // An "MEA END" line is not treated as measurement data, so HandleReply returns false.
            Assert.False(step.HandleReply(new Response { CommandType = CommandType.Measure, ResponseString = "MEA END 0" }));
        }

        [Fact]
        public void WellPointsComeFromTheReplyLocation()
        {
            var creator = NewCreator(1, 1);
            creator.PointsPerWell = 2;
            var step = creator.CreateStep(Lum(), 3);
            // With two points per well on a 1×1 plate, the point list grows to four x,y pairs
            // covering a 2×2 grid.
            Assert.Contains("MPT 1 1 2 1 1 2 2 2", Commands(step));
            var data = Reply(step, "MEA 0 7 1 2 2 0 1");
            // The reply's location is split into a well and a point within it. Here both come out
            // as (1, 1).
            Assert.Equal((1, 1, 1, 1), (data.WellX, data.WellY, data.WellPointX, data.WellPointY));
        }

        [Theory]
        [InlineData(2, 1, true, "SET 14 96")]
        [InlineData(12, 8, true, "SET 14 384")]
        [InlineData(48, 32, true, "SET 14 384")]
        [InlineData(12, 8, false, "SET 14 0")]
        public void ApertureFollowsTheWellCount(int columns, int rows, bool smaller, string aperture)
        {
            // Last is used because only the final "SET 14" command is checked. The cases fix the
            // expected value for each plate size, and turning off the smaller aperture gives 0
            // even on a 12×8 plate.
            Assert.Equal(aperture, NewCreator(columns, rows).CreateStep(Lum(smaller: smaller), 3).GetCommands().Last(c => c.CommandString.StartsWith("SET 14")).CommandString);
        }

        [Fact]
        public void MeasurePointsAreSplitAtTheSingleCommandLength()
        {
            var points = NewCreator(12, 8).CreateStep(Lum(), 3).GetCommands().Where(c => c.CommandType == CommandType.MeasurePoints).ToList();
            // A 12×8 plate needs more MPT commands than one. None of them may exceed 348
            // characters.
            Assert.True(points.Count > 1 && points.All(c => c.CommandString.Length <= 348));
            // The expected coordinates run row by row, with x inner and y outer. Joining the
            // arguments of all split commands must give exactly this list, so nothing is lost or
            // reordered at the split points.
            var expected = Enumerable.Range(1, 8).SelectMany(y => Enumerable.Range(1, 12).SelectMany(x => new[] { x, y })).Select(v => v.ToString());
            Assert.Equal(expected, points.SelectMany(c => c.CommandString.Split(' ').Skip(1)));
        }

        [Fact]
        public void AlphaMeasurementSetsTimingsFiltersApertureAndExcitation()
        {
            var step = NewCreator().CreateStep(Domain(StepType.AlphaFilterMeasurement), 3);
            // Unlike the luminescence step, the Alpha step sends its timings and filter without
            // any "SET 12" or "PMT" commands, and "SET 14 0" follows from UseSmallerAperture being
            // false.
            Assert.Equal("PLA 0 2|MPT 1 1 2 1|MME 21|MPA 3 1 1 1|SET 13 180 37 100|LMF 2|SET 14 0|MEA", Commands(step));
            var data = Reply(step, "MEA 0 99 10 1 2 0 2");
            // The emission of 570 is the wavelength of the step's single filter at position 2.
            Assert.Equal((680, 570, 2, 1), (data.ExcitationWavelength, data.EmissionWavelength, data.WellX, data.WellY));
        }

        [Fact]
        public void TRFMeasurementSetsOneTimingPerFilterAndReadsTheEmissionFilter()
        {
            var step = NewCreator().CreateStep(Trf(2, 400), 3, 1);
            // The two pairs give one delay and integration pair each in "TRT 400 200 400 200", and
            // both filter positions 4 and 5 go into one LMF command.
            Assert.Equal("PLA 0 2|MPT 1 1 2 1|MME 20|MPA 3 0 1 1|TRT 400 200 400 200|LMF 4 5|SET 12 0|PMT 0|SET 14 0|MEA", Commands(step));
            var data = Reply(step, "MEA 1 5000 20 2 1 2 5 1");
            // The emission of 605 is the wavelength Trf gave to filter position 5, which the reply
            // names.
            Assert.Equal((true, 334, 605, 5000d, 2, 1, 3), (data.Saturation, data.ExcitationWavelength, data.EmissionWavelength, data.MeasurementValue, data.WellX, data.WellY, data.Iteration));
        }

        [Fact]
        public void TRFTimingCommandLongerThanOneCommandIsRefused()
        {
            // Forty pairs with six-digit delays push the TRT command past the 348-character limit.
            // The lambda wraps both CreateStep and GetCommands, so the exception may come from
            // either one.
            var error = Assert.Throws<ArgumentOutOfRangeException>(() => NewCreator().CreateStep(Trf(40, 100000), 3).GetCommands());
            Assert.Contains("more than the 348 of a single command", error.Message);
        }

        [Theory]
        [InlineData(StepType.FluorometricMultiWlMeasurement, "PLA 0 2|MPT 1 1 2 1|MME 14|MPA 3 0 1 1|WLS 485 520 530 590|MEA")]
        [InlineData(StepType.FluorometricSpectrumMeasurement, "PLA 0 2|MPT 1 1 2 1|MME 13|MPA 3 0 1 1|SPC 500 520 10 485|MEA")]
        [InlineData(StepType.LuminometricScanningMeasurement, "PLA 0 2|MPT 1 1 2 1|MME 17|MPA 3 0 1 1|SPC 300 400 50 0|MEA")]
        [InlineData(StepType.PhotometricMeasurement, "PLA 0 2|MPT 1 1 2 1|MME 15|MPA 3 0 1 1|WLS 450 0 620 0|MEA")]
        [InlineData(StepType.MicroscopicAbsorbanceMeasurement, "PLA 0 2|MPT 1 1 2 1|MME 15|MPA 3 0 1 1|WLS 450 0 620 0|MEA")]
        [InlineData(StepType.PhotometricSpectrumMeasurement, "PLA 0 2|MPT 1 1 2 1|MME 15|MPA 3 0 1 1|SPC 300 400 50 0|MEA")]
        [InlineData(StepType.TRFSpectrumMeasurement, "PLA 0 2|MPT 1 1 2 1|MME 19|MPA 3 0 1 1|SPC 600 620 10 340|MEA")]
        [InlineData(StepType.Dispense, "PLA 0 2|MPT 1 1 2 1|APR 1|DPA 1 50 3|DI")]
        [InlineData(StepType.PlateIn, "PIN")]
        [InlineData(StepType.PlateOut, "POU")]
        [InlineData(StepType.Shake, "PLA 0 2|SHK 0 5 1 2 10 1|DLY 3000|SSH")]
        [InlineData(StepType.UserInteraction, "UIA Add%20reagent")]
        public void OtherStepKindsSendTheirCommands(StepType type, string commands)
        {
            // Each expected string is the full command list for the step from Domain on the
            // default 2×1 plate. Non-measurement steps such as PlateIn or UserInteraction skip the
            // plate and point commands, and the user message is URL-encoded.
            Assert.Equal(commands, Commands(NewCreator().CreateStep(Domain(type), 3)));
        }

        [Fact]
        public void MultiWavelengthReplyGetsTheWavelengthsOfItsSlot()
        {
            var data = Reply(NewCreator().CreateStep(Domain(StepType.FluorometricMultiWlMeasurement), 3), "MEA 0 42 5 1 2 0 2");
            // The reply selects the second slot of the multi-wavelength step, so it gets
            // excitation 530 and emission 590 rather than the first pair.
            Assert.Equal((530, 590, 42d), (data.ExcitationWavelength, data.EmissionWavelength, data.MeasurementValue));
        }

        [Fact]
        public void KineticLoopInTheInstrumentAddsAutoCalibrateAndDispensesAddPrimeAndParameters()
        {
            var dispenses = new[] { new DispenseStep { Dispenser = 1, Volume = 20, Speed = 5 }, new DispenseStep { Dispenser = 2, Volume = 30, Speed = 4 } };
            // Two dispense steps and the four-iteration loop are passed along with the
            // measurement, so the creator folds them into one command list.
            var commands = Commands(NewCreator(settleMs: 100).CreateStep(Lum(), 3, 0, dispenses, new Loop()));
            // The third MPA argument becomes the loop count of 4, where single runs send 1.
            Assert.Contains("MPA 3 0 4 1", commands);
            // Inside a loop, the measurement ends with "ACA 1", one prime command covering both
            // dispensers, one DPA per dispense, then MEA, and the settle delay is moved after the
            // measurement.
            Assert.EndsWith("SET 14 96|ACA 1|APR 1 2|DPA 1 20 5|DPA 2 30 4|MEA|DLY 100", commands);
        }

        [Theory]
        [InlineData(false, "EAK|PMP 0 50 0|SET 10 1|STR 1|DLY 100", "SSH|POU|ERR")]
        [InlineData(true, "EAK|PMP 0 50 0|SET 10 1|STR 1|DLY 100|GAS", "SSH|POU|GAS|ERR")]
        public void ProtocolStartAndEnd(bool gas, string init, string finalize)
        {
            var creator = NewCreator(settleMs: 100);
            // Init is checked as one step. Gas control only appends "GAS" at the end.
            Assert.Equal(init, Commands(creator.CreateInitStep(3, true, true, gas).Single()));
            // Finalization stops shaking and ejects the plate before ERR. With gas control, "GAS"
            // is placed between the eject and ERR.
            Assert.Equal(finalize, Commands(creator.CreateProtocolFinalizationStep(3, false, gas)));
        }

        [Theory]
        [InlineData(true, "PLA 0 2|SHK 0 5 1 2 10 1")]
        [InlineData(false, "SSH")]
        public void BackgroundShake(bool on, string commands)
        {
            // Turning background shaking on sends the same plate and shake commands as a normal
            // shake step, but without its DLY and SSH. Turning it off sends only "SSH".
            Assert.Equal(commands, Commands(NewCreator().CreateBackgroundShakeStep(Domain(StepType.Shake), on, 3)));
        }

        [Theory]
        [InlineData(StepType.FluorometricMultiWlMeasurement)]
        [InlineData(StepType.FluorometricSpectrumMeasurement)]
        [InlineData(StepType.LuminometricFilterMeasurement)]
        [InlineData(StepType.LuminometricScanningMeasurement)]
        [InlineData(StepType.PhotometricMeasurement)]
        [InlineData(StepType.MicroscopicAbsorbanceMeasurement)]
        [InlineData(StepType.PhotometricSpectrumMeasurement)]
        [InlineData(StepType.TRFFilterMeasurement)]
        [InlineData(StepType.TRFSpectrumMeasurement)]
        [InlineData(StepType.AlphaFilterMeasurement)]
        public void MeasurementMethodOfTheCreatorAgreesWithTheStep(StepType type)
        {
            var creator = NewCreator();
            var domain = Domain(type);
            // The MME argument must equal the integer value of the method the creator reports for
            // the same domain step, for every measurement type listed.
            Assert.Contains(creator.CreateStep(domain, 3).GetCommands(), c => c.CommandString == "MME " + (int)creator.Method(domain));
        }
    }
}
