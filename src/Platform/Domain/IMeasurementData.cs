namespace Brimerel.MIP.Platform.Domain
{
    using System;

    /// <summary>
    /// One reading of a well.
    /// </summary>
    public interface IMeasurementData
    {
        /// <summary>
        /// Gets or sets a value indicating whether the reading was saturated or over range.
        /// </summary>
        bool Saturation { get; set; }

        /// <summary>
        /// Gets or sets the excitation wavelength in nm.
        /// </summary>
        int ExcitationWavelength { get; set; }

        /// <summary>
        /// Gets or sets the emission wavelength in nm.
        /// </summary>
        int EmissionWavelength { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the reading used no filter.
        /// </summary>
        bool NoFilterUsed { get; set; }

        /// <summary>
        /// Gets or sets the measured value.
        /// </summary>
        double MeasurementValue { get; set; }

        /// <summary>
        /// Gets or sets the time of the reading relative to the start of the measurement.
        /// </summary>
        int RelativeMeasurementTime { get; set; }

        /// <summary>
        /// Gets or sets the id of the plate.
        /// </summary>
        Guid PlateId { get; set; }

        /// <summary>
        /// Gets or sets the id of the protocol step.
        /// </summary>
        Guid StepID { get; set; }

        /// <summary>
        /// Gets or sets the column of the well, from 1.
        /// </summary>
        int WellX { get; set; }

        /// <summary>
        /// Gets or sets the row of the well, from 1.
        /// </summary>
        int WellY { get; set; }

        /// <summary>
        /// Gets or sets the column of the point inside the well, from 0.
        /// </summary>
        int WellPointX { get; set; }

        /// <summary>
        /// Gets or sets the row of the point inside the well, from 0.
        /// </summary>
        int WellPointY { get; set; }

        /// <summary>
        /// Gets or sets the iteration of the kinetic loop.
        /// </summary>
        int Iteration { get; set; }
    }
}
