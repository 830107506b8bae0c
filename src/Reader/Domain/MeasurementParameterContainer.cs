namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using System.Collections.Generic;
    using MIP.Platform.Domain;

    /// <summary>
    /// What an executable measurement or dispense step needs: its domain step, the plate and the run around it.
    /// </summary>
    public class MeasurementParameterContainer
    {
        /// <summary>
        /// Gets or sets the domain step.
        /// </summary>
        public IProtocolStep DomainStep { get; set; }

        /// <summary>
        /// Gets or sets the measure method of the step.
        /// </summary>
        public MeasureMethod MeasureMethod { get; set; }

        /// <summary>
        /// Gets or sets the id of the plate.
        /// </summary>
        public Guid CurrentPlateId { get; set; }

        /// <summary>
        /// Gets or sets the plate template type.
        /// </summary>
        public PlateTemplateType PlateType { get; set; }

        /// <summary>
        /// Gets or sets the plate's columns and rows.
        /// </summary>
        public PlateDimensions Dimensions { get; set; }

        /// <summary>
        /// Gets or sets the number of measure points along each side of a well.
        /// </summary>
        public uint PointsPerWell { get; set; } = 1;

        /// <summary>
        /// Gets or sets the longest command the instrument takes.
        /// </summary>
        public uint SingleCmdMaxLength { get; set; }

        /// <summary>
        /// Gets or sets the timer that times the measurement.
        /// </summary>
        public uint DefaultTimer { get; set; }

        /// <summary>
        /// Gets or sets the iteration of the kinetic loop that the caller runs.
        /// </summary>
        public uint CurrentIteration { get; set; }

        /// <summary>
        /// Gets or sets the time the plate settles before the step.
        /// </summary>
        public TimeSpan SettleDelay { get; set; }

        /// <summary>
        /// Gets or sets the dispenses of the step.
        /// </summary>
        public IList<DispenseStep> DispenseSteps { get; set; } = new List<DispenseStep>();

        /// <summary>
        /// Gets or sets the kinetic loop that the instrument runs, if any.
        /// </summary>
        public IKineticLoopStep KineticLoopStep { get; set; }

        /// <summary>
        /// Gets or sets the well loop, if any.
        /// </summary>
        public WellLoopStep WellLoopStep { get; set; }
    }
}
