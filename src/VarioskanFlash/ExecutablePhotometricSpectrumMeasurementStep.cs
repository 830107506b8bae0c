namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;

    /// <summary>
    /// Absorbance spectrum over the step's wavelength range.
    /// </summary>
    public class ExecutablePhotometricSpectrumMeasurementStep : ExecutablePlateMeasurementStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutablePhotometricSpectrumMeasurementStep" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
        public ExecutablePhotometricSpectrumMeasurementStep(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateSelectOpticsCmds()
        {
            return new[] { this.CreateSelectSpectrumCmd(0, false) };
        }
    }
}
