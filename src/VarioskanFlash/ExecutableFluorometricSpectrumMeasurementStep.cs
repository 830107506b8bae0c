namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using System.Linq;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;

    /// <summary>
    /// Fluorescence emission spectrum at the step's first excitation wavelength.
    /// </summary>
    public class ExecutableFluorometricSpectrumMeasurementStep : ExecutablePlateMeasurementStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableFluorometricSpectrumMeasurementStep" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
        public ExecutableFluorometricSpectrumMeasurementStep(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateSelectOpticsCmds()
        {
            return new[] { this.CreateSelectSpectrumCmd(((WavelengthMeasurementStep)this.DomainStep).ExcitationWavelengths.FirstOrDefault(), true) };
        }
    }
}
