namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System;
    using System.Linq;
    using MIP.Reader.Domain;

    /// <summary>
    /// Absorbance measurement at chosen wavelengths, one slot per wavelength.
    /// </summary>
    public class ExecutablePhotometricMultiWLMeasurementStep : ExecutablePlateMeasurementStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutablePhotometricMultiWLMeasurementStep" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
        public ExecutablePhotometricMultiWLMeasurementStep(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
            this.SlotWavelengths.AddRange(((WavelengthMeasurementStep)this.DomainStep).ExcitationWavelengths.Select(w => Tuple.Create(w, 0)));
        }
    }
}
