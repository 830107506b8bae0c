namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// A filter of the luminometric module at its position.
    /// </summary>
    public class LuminometricFilter
    {
        /// <summary>
        /// Gets or sets the filter position; 0 is no filter.
        /// </summary>
        public int FilterPosition { get; set; }

        /// <summary>
        /// Gets or sets the wavelength in nm.
        /// </summary>
        public int Wavelength { get; set; }
    }

    /// <summary>
    /// A TRF filter at its position.
    /// </summary>
    public class TRFFilter
    {
        /// <summary>
        /// Gets or sets the filter position; 0 is no filter.
        /// </summary>
        public int FilterPosition { get; set; }

        /// <summary>
        /// Gets or sets the wavelength in nm.
        /// </summary>
        public int Wavelength { get; set; }
    }

    /// <summary>
    /// An emission filter of a TRF measurement with its timing.
    /// </summary>
    public class TRFFilterPair
    {
        /// <summary>
        /// Gets or sets the emission filter.
        /// </summary>
        public TRFFilter EmissionFilter { get; set; }

        /// <summary>
        /// Gets or sets the delay in microseconds.
        /// </summary>
        public int Delay { get; set; }

        /// <summary>
        /// Gets or sets the integration time in microseconds.
        /// </summary>
        public int Integration { get; set; }
    }
}
