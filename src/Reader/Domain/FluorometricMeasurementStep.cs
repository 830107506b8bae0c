namespace Brimerel.MIP.Reader.Domain
{
    using MIP.Platform.Domain;

    /// <summary>
    /// A fluorescence measurement at chosen wavelengths or over a spectrum.
    /// </summary>
    public class FluorometricMeasurementStep : WavelengthMeasurementStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FluorometricMeasurementStep" /> class.
        /// </summary>
        /// <param name="type">Multi-wavelength or spectrum measurement.</param>
        public FluorometricMeasurementStep(StepType type)
            : base(type)
        {
        }

        /// <summary>
        /// Gets or sets the side of the plate to read from.
        /// </summary>
        public ReadingType Reading { get; set; }
    }
}
