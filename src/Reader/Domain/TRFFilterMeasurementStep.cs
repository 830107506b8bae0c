namespace Brimerel.MIP.Reader.Domain
{
    using System.Collections.Generic;
    using System.Linq;
    using MIP.Platform.Domain;

    /// <summary>
    /// A time-resolved fluorescence measurement through emission filters.
    /// </summary>
    public class TRFFilterMeasurementStep : ProtocolStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TRFFilterMeasurementStep" /> class.
        /// </summary>
        public TRFFilterMeasurementStep()
            : base(StepType.TRFFilterMeasurement)
        {
        }

        /// <summary>
        /// Gets or sets the dynamic range of the module.
        /// </summary>
        public LuminometricDynamicRangeType DynamicRange { get; set; }

        /// <summary>
        /// Gets or sets the filter pairs, in the order to read them.
        /// </summary>
        public IList<TRFFilterPair> Filters { get; set; }

        /// <summary>
        /// Gets the filter pairs in their order; none when no list is set.
        /// </summary>
        /// <returns>The filter pairs.</returns>
        public IEnumerable<TRFFilterPair> GetFilters()
        {
            return this.Filters ?? Enumerable.Empty<TRFFilterPair>();
        }
    }
}
