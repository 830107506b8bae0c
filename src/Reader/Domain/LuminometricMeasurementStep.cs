namespace Brimerel.MIP.Reader.Domain
{
    using System.Collections.Generic;
    using System.Linq;
    using MIP.Platform.Domain;

    /// <summary>
    /// A luminescence measurement through the filters of the luminometric module.
    /// </summary>
    public class LuminometricMeasurementStep : ProtocolStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LuminometricMeasurementStep" /> class.
        /// </summary>
        public LuminometricMeasurementStep()
            : base(StepType.LuminometricFilterMeasurement)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the smaller aperture is used.
        /// </summary>
        public bool UseSmallerAperture { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the reading uses no filters.
        /// </summary>
        public bool Normal { get; set; }

        /// <summary>
        /// Gets or sets the dynamic range of the module.
        /// </summary>
        public LuminometricDynamicRangeType LuminoModuleDynamicRange { get; set; }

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
