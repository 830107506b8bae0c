namespace Brimerel.MIP.Reader.Domain
{
    using MIP.Platform.Domain;

    /// <summary>
    /// A time-resolved fluorescence spectrum measurement.
    /// </summary>
    public class TRFMeasurementStep : WavelengthMeasurementStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TRFMeasurementStep" /> class.
        /// </summary>
        public TRFMeasurementStep()
            : base(StepType.TRFSpectrumMeasurement)
        {
        }

        /// <summary>
        /// Gets or sets the side of the plate to read from.
        /// </summary>
        public ReadingType Reading { get; set; }
    }
}
