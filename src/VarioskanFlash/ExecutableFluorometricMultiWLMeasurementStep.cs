namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System;
    using System.Linq;
    using MIP.Reader.Domain;

    /// <summary>
    /// Fluorescence measurement at excitation and emission wavelength pairs, one slot per pair.
    /// </summary>
    public class ExecutableFluorometricMultiWLMeasurementStep : ExecutablePlateMeasurementStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableFluorometricMultiWLMeasurementStep" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
        public ExecutableFluorometricMultiWLMeasurementStep(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
            var step = (WavelengthMeasurementStep)this.DomainStep;
            this.SlotWavelengths.AddRange(step.ExcitationWavelengths.Zip(step.EmissionWavelengths, Tuple.Create));
        }
    }
}
