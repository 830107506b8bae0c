namespace Brimerel.MIP.Platform.Domain
{
    using System;

    /// <summary>
    /// One reading of a well.
    /// </summary>
    public class MeasurementData : IMeasurementData
    {
        /// <inheritdoc />
        public bool Saturation { get; set; }

        /// <inheritdoc />
        public int ExcitationWavelength { get; set; }

        /// <inheritdoc />
        public int EmissionWavelength { get; set; }

        /// <inheritdoc />
        public bool NoFilterUsed { get; set; }

        /// <inheritdoc />
        public double MeasurementValue { get; set; }

        /// <inheritdoc />
        public int RelativeMeasurementTime { get; set; }

        /// <inheritdoc />
        public Guid PlateId { get; set; }

        /// <inheritdoc />
        public Guid StepID { get; set; }

        /// <inheritdoc />
        public int WellX { get; set; }

        /// <inheritdoc />
        public int WellY { get; set; }

        /// <inheritdoc />
        public int WellPointX { get; set; }

        /// <inheritdoc />
        public int WellPointY { get; set; }

        /// <inheritdoc />
        public int Iteration { get; set; }
    }
}
