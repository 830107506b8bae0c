namespace Brimerel.MIP.Reader.Domain
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;

    /// <summary>
    /// A measurement at chosen wavelengths or over a spectrum.
    /// </summary>
    public class WavelengthMeasurementStep : ProtocolStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WavelengthMeasurementStep" /> class.
        /// </summary>
        /// <param name="type">Kind of the measurement.</param>
        public WavelengthMeasurementStep(StepType type)
            : base(type)
        {
        }

        /// <summary>
        /// Gets the excitation wavelengths in nm; the first is the fixed one of a spectrum.
        /// </summary>
        public IList<int> ExcitationWavelengths { get; } = new List<int>();

        /// <summary>
        /// Gets the emission wavelengths in nm, paired with the excitation wavelengths by index.
        /// </summary>
        public IList<int> EmissionWavelengths { get; } = new List<int>();

        /// <summary>
        /// Gets or sets the first wavelength of a spectrum in nm.
        /// </summary>
        public int StartWavelength { get; set; }

        /// <summary>
        /// Gets or sets the last wavelength of a spectrum in nm.
        /// </summary>
        public int EndWavelength { get; set; }

        /// <summary>
        /// Gets or sets the step of a spectrum in nm.
        /// </summary>
        public int StepSize { get; set; }
    }
}
