/*
 * Runs whole measurement and protocol steps through a CommandMapper connected to a
 * SimulatedReader, which also reads plate.txt, and checks the measurement data returned. The
 * constructor performs the handshake, and xUnit builds a fresh instance and reader for each test.
 * ExecutableStepCreator turns each protocol step into an executable step for a 3 by 2 plate.
 * AssertPlate then checks that every well came back once per expected emission wavelength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Alpha.Domain;
using Brimerel.MIP.Reader.Alpha.Stubs;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Reader.Instrument;
using Xunit;

namespace Brimerel.MIP.Reader.Alpha.Instrument.Tests
{
    public class ProtocolTests
    {
        private readonly SimulatedReader _reader = new SimulatedReader("alpha-reader.settings", "plate.txt");
        private readonly CommandMapper _mapper;
        private readonly ExecutableStepCreator _creator = new ExecutableStepCreator { PlateId = Guid.NewGuid(), PlateDimensions = new PlateDimensions(3, 2), PlateAcceleration = 50 };

        public ProtocolTests()
        {
            _mapper = new CommandMapper(new Instrument(_reader, null));
            // Every test starts from a completed handshake, because the steps below assume a
            // connected instrument.
            _mapper.Execute(_mapper.Handshake());
        }

        private IList<IMeasurementData> Run(IExecutableStep step) => _mapper.Execute(step);

        /// <summary>
        /// The numbers are read as position and wavelength pairs, so 3, 620, 1, 460 gives position
        /// 3 at 620 and position 1 at 460. An odd trailing number is dropped by the integer
        /// division.
        /// </summary>
        private static List<LuminometricFilter> Filters(params int[] positionAndWavelength) =>
            Enumerable.Range(0, positionAndWavelength.Length / 2).Select(i => new LuminometricFilter { FilterPosition = positionAndWavelength[2 * i], Wavelength = positionAndWavelength[2 * i + 1] }).ToList();

        /// <summary>Every well of the 2 x 3 plate once per emission wavelength, with the plate file's number of that well.</summary>
        private static void AssertPlate(IList<IMeasurementData> data, params int[] wavelengths)
        {
            Assert.Equal(6 * wavelengths.Length, data.Count);
            // The plate file's value for a well is 100 times Y plus X, so the well at X 3, Y 2
            // reads 203.
            Assert.All(data, d => Assert.Equal(100 * d.WellY + d.WellX, d.MeasurementValue));
            // Results are ordered by row, then column, then each wavelength in the order given:
            // (1,1,620), (1,1,460), (2,1,620), and so on.
            Assert.Equal(from y in new[] { 1, 2 } from x in new[] { 1, 2, 3 } from w in wavelengths select (x, y, w), data.Select(d => (d.WellX, d.WellY, d.EmissionWavelength)));
        }

        [Fact]
        public void LuminescenceMeasurement()
        {
            var step = new LuminometricMeasurementStep { LuminoModuleDynamicRange = LuminometricDynamicRangeType.Extended, UseSmallerAperture = true, Filters = Filters(3, 620, 1, 460) };
            // Wavelengths come back in filter-list order, not sorted by filter position.
            AssertPlate(Run(_creator.CreateStep(step, 3)), 620, 460);
        }

        [Fact]
        public void AlphaScreenMeasurement()
        {
            var step = new AlphaFilterMeasurementStep { UseSmallerAperture = false, ExcitationTime = TimeSpan.FromMilliseconds(180), Delay = TimeSpan.FromMilliseconds(37), IntegrationTime = TimeSpan.FromMilliseconds(100), Filters = Filters(2, 570) };
            var data = Run(_creator.CreateStep(step, 3));
            AssertPlate(data, 570);
            Assert.All(data, d => Assert.Equal(680, d.ExcitationWavelength));
        }

        [Fact]
        public void TrfMeasurement()
        {
            // Each emission wavelength is 600 plus the filter position, so positions 4 and 5 give
            // 604 and 605.
            var step = new TRFFilterMeasurementStep { Filters = new[] { 4, 5 }.Select(p => new TRFFilterPair { EmissionFilter = new TRFFilter { FilterPosition = p, Wavelength = 600 + p }, Delay = 400, Integration = 200 }).ToList() };
            var data = Run(_creator.CreateStep(step, 3));
            AssertPlate(data, 604, 605);
            Assert.All(data, d => Assert.Equal(334, d.ExcitationWavelength));
        }

        [Fact]
        public void ProtocolWithShakeDispenseAndPhotometricMeasurement()
        {
            var dispense = new DispenseStep { Dispenser = 1, Volume = 50, Speed = 3 };
            var steps = _creator.CreateInitStep(3, false, true, true).Concat(new[]
            {
                _creator.CreateStep(new ProtocolStep(StepType.PlateIn), 3),
                _creator.CreateStep(new ShakeStep { Amplitude = 2, FrequencyRPM = 600, OnTime = 5, OffTime = 1, Mode = 1, Duration = TimeSpan.FromSeconds(1) }, 3),
                _creator.CreateStep(dispense, 3),
                _creator.CreateStep(new WavelengthMeasurementStep(StepType.PhotometricMeasurement) { ExcitationWavelengths = { 450 } }, 3, 0, new[] { dispense }),
                _creator.CreateProtocolFinalizationStep(3, true, true)
            });
            var data = steps.SelectMany(Run).ToList();

            Assert.Equal(6, data.Count);
            Assert.All(data, d => Assert.Equal((100 * d.WellY + d.WellX, 450), (d.MeasurementValue, d.ExcitationWavelength)));
            // Only these mnemonics are kept, in sending order, so other commands between them are
            // ignored. The result must still match exactly, including both SSH commands.
            Assert.Equal(new[] { "PIN", "SHK", "SSH", "DI", "MEA", "SSH", "ERR" }, _reader.Commands.Select(c => c.Split(' ')[0]).Where(new[] { "PIN", "SHK", "SSH", "DI", "MEA", "ERR" }.Contains));
        }
    }
}
