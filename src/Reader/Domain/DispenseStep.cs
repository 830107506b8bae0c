namespace Brimerel.MIP.Reader.Domain
{
    using MIP.Platform.Domain;

    /// <summary>
    /// A dispense into the wells, on its own or during a measurement.
    /// </summary>
    public class DispenseStep : ProtocolStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DispenseStep" /> class.
        /// </summary>
        public DispenseStep()
            : base(StepType.Dispense)
        {
        }

        /// <summary>
        /// Gets or sets the dispenser, from 1.
        /// </summary>
        public uint Dispenser { get; set; }

        /// <summary>
        /// Gets or sets the volume per well in microlitres.
        /// </summary>
        public uint Volume { get; set; }

        /// <summary>
        /// Gets or sets the dispensing speed.
        /// </summary>
        public uint Speed { get; set; }
    }
}
