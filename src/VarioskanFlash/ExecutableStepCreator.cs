namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System;
    using System.Collections.Generic;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;
    using MIP.Reader.Instrument;

    /// <summary>
    /// Creates the executable steps of a protocol for the current plate.
    /// </summary>
    public abstract class ExecutableStepCreator
    {
        /// <summary>
        /// Gets or sets the id of the current plate.
        /// </summary>
        public Guid PlateId { get; set; }

        /// <summary>
        /// Gets or sets the template type of the current plate.
        /// </summary>
        public PlateTemplateType PlateType { get; set; }

        /// <summary>
        /// Gets or sets the columns and rows of the current plate.
        /// </summary>
        public PlateDimensions PlateDimensions { get; set; }

        /// <summary>
        /// Gets or sets the number of measure points along each side of a well.
        /// </summary>
        public uint PointsPerWell { get; set; } = 1;

        /// <summary>
        /// Gets or sets the plate acceleration.
        /// </summary>
        public uint PlateAcceleration { get; set; }

        /// <summary>
        /// Gets or sets the time the plate settles before a measurement.
        /// </summary>
        public TimeSpan DefaultSettleDelay { get; set; }

        /// <summary>
        /// Creates the executable step of a domain step.
        /// </summary>
        /// <param name="domainStep">Domain step.</param>
        /// <param name="defaultTimer">Timer that times the step.</param>
        /// <param name="currentIteration">Iteration of the kinetic loop that the caller runs.</param>
        /// <param name="dispenseSteps">Dispenses during the measurement.</param>
        /// <param name="kineticLoopStep">Kinetic loop that the instrument runs, if any.</param>
        /// <param name="wellLoopStep">Well loop, if any.</param>
        /// <returns>The executable step.</returns>
        public IExecutableStep CreateStep(IProtocolStep domainStep, uint defaultTimer, uint currentIteration = 0, IEnumerable<DispenseStep> dispenseSteps = null, IKineticLoopStep kineticLoopStep = null, WellLoopStep wellLoopStep = null)
        {
            return this.CreateExecutableStep(domainStep, defaultTimer, currentIteration, dispenseSteps, kineticLoopStep, wellLoopStep);
        }

        /// <summary>
        /// Creates the step that starts or stops shaking in the background.
        /// </summary>
        public abstract IExecutableStep CreateBackgroundShakeStep(IProtocolStep domainStep, bool onOff, uint defaultTimer);

        /// <summary>
        /// Creates the steps that start a protocol.
        /// </summary>
        public abstract IEnumerable<IExecutableStep> CreateInitStep(uint defaultTimer, bool useOpticalResponseCorrection = false, bool isIncubatorInstalled = true, bool isGasInstalled = false);

        /// <summary>
        /// Creates the step that ends a protocol.
        /// </summary>
        public abstract IExecutableStep CreateProtocolFinalizationStep(uint defaultTimer, bool isIncubatorInstalled = true, bool isGasInstalled = false);

        /// <summary>
        /// Gets the number of wells of the current plate.
        /// </summary>
        /// <returns>Columns times rows.</returns>
        protected uint GetNumberOfWells()
        {
            return (uint)(this.PlateDimensions.Columns * this.PlateDimensions.Rows);
        }

        /// <summary>
        /// Gets the template type of the current plate.
        /// </summary>
        /// <returns>The plate template type.</returns>
        protected PlateTemplateType GetPlateType()
        {
            return this.PlateType;
        }

        /// <summary>
        /// Collects the parameters of a measurement or dispense step: the step, its method, the plate, the run
        /// around it and the dispenses (a dispense step among them).
        /// </summary>
        /// <returns>The parameters.</returns>
        protected MeasurementParameterContainer GetMeasurementParameters(IProtocolStep domainStep, uint defaultTimer, uint currentIteration, IEnumerable<DispenseStep> dispenseSteps, IKineticLoopStep kineticLoopStep, WellLoopStep wellLoopStep)
        {
            var dispenses = new List<DispenseStep>(dispenseSteps ?? new DispenseStep[0]);
            if (domainStep is DispenseStep dispenseStep)
            {
                dispenses.Add(dispenseStep);
            }
            return new MeasurementParameterContainer
            {
                DomainStep = domainStep,
                MeasureMethod = domainStep.Type.IsMeasurementStepType() ? this.GetMeasurementMethod(domainStep) : default(MeasureMethod),
                CurrentPlateId = this.PlateId,
                PlateType = this.PlateType,
                Dimensions = this.PlateDimensions,
                PointsPerWell = this.PointsPerWell,
                SingleCmdMaxLength = this.GetSingleCommandMaxLength(),
                DefaultTimer = defaultTimer,
                CurrentIteration = currentIteration,
                SettleDelay = this.DefaultSettleDelay,
                DispenseSteps = dispenses,
                KineticLoopStep = kineticLoopStep,
                WellLoopStep = wellLoopStep
            };
        }

        /// <summary>
        /// Creates the executable step of a dispense step.
        /// </summary>
        /// <param name="measurementParameters">Parameters of the dispense.</param>
        /// <returns>The executable step.</returns>
        protected IExecutableStep CreateDispenseStep(MeasurementParameterContainer measurementParameters)
        {
            return new ExecutableDispenseStep(measurementParameters);
        }

        /// <summary>
        /// Gets the maximum number of characters of a single command.
        /// </summary>
        protected abstract uint GetSingleCommandMaxLength();

        /// <summary>
        /// Creates the executable step of a domain step.
        /// </summary>
        protected abstract IExecutableStep CreateExecutableStep(IProtocolStep domainStep, uint defaultTimer, uint currentIteration = 0, IEnumerable<DispenseStep> dispenseSteps = null, IKineticLoopStep kineticLoopStep = null, WellLoopStep wellLoopStep = null);

        /// <summary>
        /// Gets the measure method of a measurement step.
        /// </summary>
        protected abstract MeasureMethod GetMeasurementMethod(IProtocolStep step);
    }
}
