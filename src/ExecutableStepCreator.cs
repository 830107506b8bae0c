/*
 * Builds executable steps for this instrument from protocol domain steps. Measurement step types
 * and Dispense first get a MeasurementParameterContainer from GetMeasurementParameters and are
 * then mapped to the matching executable measurement class. Plate handling, shake and
 * user-interaction steps are built directly. Init and finalization steps are created without a
 * domain step, and GetMeasurementMethod gives the measure method each measurement type uses.
 */
namespace Brimerel.MIP.Reader.Alpha.Instrument
{
	using System;
	using System.Collections.Generic;
	using MIP.Platform.Domain;
	using MIP.Reader.Domain;
	using MIP.Reader.Instrument;
	using MIP.Reader.VarioskanFlash.Instrument;

	/// <summary>
	/// Class implements IExecutableStepCreator for Cassiopeia 1 sample MIP.Reader.Alpha.Instrument.
	/// </summary>
	public class ExecutableStepCreator : Brimerel.MIP.Reader.VarioskanFlash.Instrument.ExecutableStepCreator
	{
		#region public methods

		/// <inheritdoc />
		public override IExecutableStep CreateBackgroundShakeStep(IProtocolStep domainStep, bool onOff, uint defaultTimer)
		{
			// Hands the shake step this creator's command length limit, well count and plate type.
			return new ExecutableBackgroudShakeStep(
				domainStep,
				onOff,
				GetSingleCommandMaxLength(),
				defaultTimer,
				this.GetNumberOfWells(),
				this.GetPlateType());
		}

		/// <inheritdoc />
		public override IEnumerable<IExecutableStep> CreateInitStep(
			uint defaultTimer, 
			bool useOpticalResponseCorrection = false, 
			bool isIncubatorInstalled = true,
			bool isGasInstalled = false)
		{
			// Returns a single-element list in which the init step gets a null domain step, with
			// plate acceleration and settle delay taken from this creator. Default argument values
			// bind to the declared type at the call site. Callers going through the base type
			// therefore get the base declaration's defaults, not isGasInstalled = false from here.
			return new List<IExecutableStep>
			       {
				       new ExecutableInitStep(
					       null,
					       this.GetSingleCommandMaxLength(),
					       defaultTimer,
					       this.PlateAcceleration,
					       this.DefaultSettleDelay,
					       useOpticalResponseCorrection,
					       isIncubatorInstalled,
					       isGasInstalled)
			       };
		}

		/// <inheritdoc />
		public override IExecutableStep CreateProtocolFinalizationStep(uint defaultTimer, bool isIncubatorInstalled = true, bool isGasInstalled = false)
		{
			// Like the init step, finalization has no domain step, and it queries gas status only
			// when isGasInstalled is true.
			return new ExecutableFinalizeStep(null, GetSingleCommandMaxLength(), defaultTimer, isIncubatorInstalled, isGasInstalled);
		}

		#endregion

		#region protected methods

		/// <inheritdoc />
		protected override uint GetSingleCommandMaxLength()
		{
			// This fixed limit is passed to the background shake, init, finalization, plate in,
			// plate out and shake steps built in this class.
			return 348;
		}

		/// <inheritdoc />
		protected override IExecutableStep CreateExecutableStep(
			IProtocolStep domainStep, 
			uint defaultTimer,
			uint currentIteration = 0,
			IEnumerable<DispenseStep> dispenseSteps = null, 
			IKineticLoopStep kineticLoopStep = null, 
			WellLoopStep wellLoopStep = null)
		{
			// Measurement Step
			if (domainStep.Type.IsMeasurementStepType() || domainStep.Type == StepType.Dispense)
			{
				// Dispense shares the measurement path, so it also gets a parameter container. A
				// measurement type missing from the switch below throws NotImplementedException
				// after the container has been built.
				MeasurementParameterContainer measurementParameterContainer = GetMeasurementParameters(
					domainStep,
					defaultTimer,
					currentIteration,
					dispenseSteps,
					kineticLoopStep, 
					wellLoopStep);

				switch (domainStep.Type)
				{
					case StepType.FluorometricMultiWlMeasurement:
						return new ExecutableFluorometricMultiWLMeasurementStep(measurementParameterContainer);

					case StepType.FluorometricSpectrumMeasurement:
						return new ExecutableFluorometricSpectrumMeasurementStep(measurementParameterContainer);

					case StepType.LuminometricFilterMeasurement:
						return new ExecutableLuminometricFilterMeasurementStep(measurementParameterContainer);

					case StepType.LuminometricScanningMeasurement:
						return new ExecutableLuminometricScanningMeasurementStep(measurementParameterContainer);

					case StepType.PhotometricMeasurement:
					// Microscopic absorbance reuses the photometric multi-wavelength step.
					case StepType.MicroscopicAbsorbanceMeasurement:
						return new ExecutablePhotometricMultiWLMeasurementStep(measurementParameterContainer);

					case StepType.PhotometricSpectrumMeasurement:
						return new ExecutablePhotometricSpectrumMeasurementStep(measurementParameterContainer);

					case StepType.TRFFilterMeasurement:
						return new ExecutableTRFFilterMeasurementStep(measurementParameterContainer);

					case StepType.TRFSpectrumMeasurement:
						return new ExecutableTRFSpectrumMeasurementStep(measurementParameterContainer);

					case StepType.AlphaFilterMeasurement:
						return new ExecutableAlphaFilterMeasurementStep(measurementParameterContainer);                        

					case StepType.Dispense:
						return CreateDispenseStep(measurementParameterContainer);

					default:
						throw new NotImplementedException("Unknown Domain Measurement Step type");
				}
			}

			// non-measurement step
			switch (domainStep.Type)
			{
				case StepType.PlateIn:
					return new ExecutablePlateInStep(
						domainStep,
						GetSingleCommandMaxLength(),
						defaultTimer,
						false);

				case StepType.PlateOut:
					return new ExecutablePlateOutStep(
						domainStep,
						GetSingleCommandMaxLength(),
						defaultTimer);

				case StepType.Shake:
					return new ExecutableShakeStep(
						domainStep,
						GetSingleCommandMaxLength(),
						defaultTimer,
						this.GetNumberOfWells(),
						this.GetPlateType());

				case StepType.UserInteraction:
					return new ExecutableUserInteractionStep(domainStep);

				default:
					throw new NotImplementedException("Unknown Domain (non-measurement) Step type");
			}
		}		

		/// <inheritdoc />
		protected override MeasureMethod GetMeasurementMethod(IProtocolStep step)
		{
			switch (step.Type)
			{
				// Fluorometric
				case StepType.FluorometricSpectrumMeasurement:
				case StepType.FluorometricMultiWlMeasurement:
                    // Fluorometric steps are cast to FluorometricMeasurementStep; a Top reading
                    // gives FI_Top and any other reading gives FI_Bot.
                    return ((FluorometricMeasurementStep) step).Reading == ReadingType.Top
                               ? MeasureMethod.FI_Top
                               : MeasureMethod.FI_Bot;
                    
				// Luminometric
				case StepType.LuminometricFilterMeasurement:
					return MeasureMethod.LUM_Flash;
				case StepType.LuminometricScanningMeasurement:
					return MeasureMethod.LUM_Scan;

				// Photometric
				case StepType.MicroscopicAbsorbanceMeasurement:
				case StepType.PhotometricMeasurement:
				case StepType.PhotometricSpectrumMeasurement:
					return MeasureMethod.OD;

				// TRF
				case StepType.TRFSpectrumMeasurement:
                    // Only the TRF spectrum step depends on the reading side; the TRF filter step
                    // always uses TRF_FilterFlash.
                    return ((TRFMeasurementStep) step).Reading == ReadingType.Top ? MeasureMethod.TRF_Top : MeasureMethod.TRF_Bot;
				case StepType.TRFFilterMeasurement:
					return MeasureMethod.TRF_FilterFlash;

                case StepType.AlphaFilterMeasurement:
                    return MeasureMethod.ALPHA_BOTH;

				default:
					// Any step type not listed, including Dispense and every non-measurement step,
					// throws here.
					throw new ArgumentOutOfRangeException("No measurement method for this step type");
			}
		}
		#endregion
	}
}
