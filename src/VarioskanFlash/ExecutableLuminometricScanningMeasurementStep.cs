namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;

    /// <summary>
    /// Luminescence emission scan over the step's wavelength range.
    /// </summary>
    public class ExecutableLuminometricScanningMeasurementStep : ExecutablePlateMeasurementStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableLuminometricScanningMeasurementStep" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
        public ExecutableLuminometricScanningMeasurementStep(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateSelectOpticsCmds()
        {
            return new[] { this.CreateSelectSpectrumCmd(0, true) };
        }
    }
}
