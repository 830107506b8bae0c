namespace Brimerel.MIP.Reader.Alpha.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;

    /// <summary>
    /// An AlphaScreen measurement through the filters of the LAT module.
    /// </summary>
    public class AlphaFilterMeasurementStep : ProtocolStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlphaFilterMeasurementStep" /> class.
        /// </summary>
        public AlphaFilterMeasurementStep()
            : base(StepType.AlphaFilterMeasurement)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the smaller aperture is used.
        /// </summary>
        public bool? UseSmallerAperture { get; set; }

        /// <summary>
        /// Gets or sets the excitation time.
        /// </summary>
        public TimeSpan? ExcitationTime { get; set; }

        /// <summary>
        /// Gets or sets the delay between excitation and reading.
        /// </summary>
        public TimeSpan? Delay { get; set; }

        /// <summary>
        /// Gets or sets the integration time.
        /// </summary>
        public TimeSpan? IntegrationTime { get; set; }

        /// <summary>
        /// Gets or sets the filters, in the order to read them.
        /// </summary>
        public IList<LuminometricFilter> Filters { get; set; }

        /// <summary>
        /// Gets the filters in their order; none when no list is set.
        /// </summary>
        /// <returns>The filters.</returns>
        public IEnumerable<LuminometricFilter> GetFilters()
        {
            return this.Filters ?? Enumerable.Empty<LuminometricFilter>();
        }
    }
}
