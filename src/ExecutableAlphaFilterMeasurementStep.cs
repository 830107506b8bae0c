/*
 * Turns an Alpha filter measurement step into an ordered list of instrument commands, and turns
 * the instrument's measure replies back into measurement data. At construction the step's filters
 * are indexed by position into _filters. CreateCommands then surrounds the single measure command
 * with plate, method, parameter, timing, filter and aperture commands. HandleReplyData later uses
 * _filters to turn a reply's reference slot into an emission wavelength. Timings, filter positions
 * and the aperture flag are read from the domain step, cast to AlphaFilterMeasurementStep, on
 * every access.
 */
namespace Brimerel.MIP.Reader.Alpha.Instrument
{
	using System;
	using System.Collections.Generic;
	using MIP.Platform.Domain;
	using MIP.Reader.Alpha.Domain;
	using MIP.Reader.Domain;
	using MIP.Reader.VarioskanFlash.Instrument;

	/// <summary>
	/// Executable step of Measurement with FilterMode
	/// </summary>
	public class ExecutableAlphaFilterMeasurementStep : ExecutableFilterMeasurementStepBase
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableAlphaFilterMeasurementStep" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
	    public ExecutableAlphaFilterMeasurementStep(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
            // SetFilters reads this.DomainStep, so it runs only after the base constructor has
            // completed, and it fills _filters before any reply can be handled.
            SetFilters();
        }

        /// <inheritdoc />
        protected override MeasureMethod MeasureMethod
	    {
            // Agrees with ExecutableStepCreator.GetMeasurementMethod, which also returns
            // ALPHA_BOTH for StepType.AlphaFilterMeasurement.
            get { return MeasureMethod.ALPHA_BOTH; }
        }

        /// <inheritdoc />
        protected override ulong SamplingTime => 1;

        /// <inheritdoc />
        protected override bool UseSmallerAperture
	    {
		    // The cast throws InvalidCastException if the domain step is of another type, and the
		    // value is taken from the step with no fallback.
		    get { return ((AlphaFilterMeasurementStep)this.DomainStep).UseSmallerAperture.Value; }
	    }

        /// <summary>
        /// Gets a list of filter positions for the measurement
        /// </summary>
        protected IList<uint> FilterPositions
        {
            get
            {
                // A new list is built on every read, with one entry per filter in the order
                // GetFilters yields them. Unlike _filters, a filter at position 0 is not skipped
                // here.
                var step = (AlphaFilterMeasurementStep)this.DomainStep;
                var positions = new List<uint>();

                var filters = step.GetFilters();
                foreach(var filter in filters)
                {
                    positions.Add((uint)filter.FilterPosition);
                }

                return positions;
            }
        }

        /// <summary>
        /// Gets the excitation time of the current step
        /// </summary>
        protected TimeSpan ExcitationTime
	    {
            // ExcitationTime, Delay and IntegrationTime are read from the domain step each time
            // and passed together to the timing command in CreateSetAlphaTimingsCmd.
            get { return ((AlphaFilterMeasurementStep)this.DomainStep).ExcitationTime.Value; }
        }

        /// <summary>
        /// Gets the delay of the current step
        /// </summary>
        protected TimeSpan Delay
	    {
            get { return ((AlphaFilterMeasurementStep)this.DomainStep).Delay.Value; }
        }

        /// <summary>
        /// Gets the integration time of the current step
        /// </summary>
        protected TimeSpan IntegrationTime
	    {
            get { return ((AlphaFilterMeasurementStep)this.DomainStep).IntegrationTime.Value; }
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
	    {
            // Commands run in list order. The settle delay wraps the whole sequence, every setup
            // command precedes the single measure command, and the optional auto-calibrate and
            // dispenser commands sit between setup and measurement.
            List<ICommandInformation> commands = new List<ICommandInformation>();

            // Settle Delay
            this.HandleSettleDelay(commands, Phase.Before);

			// step commands
			commands.Add(this.CreateDefinePlateCmd());
	        commands.AddRange(this.CreateSelectMeasurePointsCmd());

	        commands.Add(this.CreateSelectMeasurementMethodCmd());

			commands.Add(this.CreateSetMeasurementParametersCmd());
            // The Alpha timings come after the general measurement parameters and before filter
            // and aperture selection. This step sends no dynamic-range commands, unlike the
            // luminometric filter step.
            commands.Add(CreateSetAlphaTimingsCmd());
            commands.Add(this.CreateWavelengthSelectionCmd());
			commands.Add(this.CreateSelectApertureCmd());

			if (this.IsKineticLoopHandledInInstrument)
			{
				// set AutoCalibrate for degradation handling
				commands.Add(CreateAutoCalibrateCmd(true));
			}

			if (this.IsDispenseStep)
			{
				commands.Add(this.CreateSetAutoPrimeCmd());
				commands.AddRange(this.CreateSetDispenserParametersCmd());
			}

			commands.Add(CreateMeasureCmd());			

			// Settle Delay
			this.HandleSettleDelay(commands, Phase.After);

			return commands;
	    }

        /// <summary>
        /// Create the wavelength selection command for the current step
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateWavelengthSelectionCmd()
        {
            CommandType commandType;
            string commandString;

            // Positions are sent in GetFilters order; the reply's reference slot is later looked
            // up in _filters by the same position numbers.
            InstrumentCmdParser.ParseCmdSelectLuminoModuleFilters(this.FilterPositions, out commandType, out commandString);

            return new CommandInformation
            {
                CommandType = commandType,
                CommandString = commandString
            };
        }

        /// <summary>
        /// Create command to set alpha timings
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateSetAlphaTimingsCmd()
        {
            CommandType commandType;
            string commandString;
            InstrumentCmdParser.FormatSetAlphaTimingParametersCommand(this.ExcitationTime, this.Delay, this.IntegrationTime, out commandType, out commandString);

            return new CommandInformation { CommandType = commandType, CommandString = commandString };
        }

        /// <inheritdoc />
        protected override bool HandleReplyData(IResponse response)
        {
            // Only Measure and MeasureMTP replies in the NoOptional format become data here; any
            // other reply, including a measure reply in another format, goes to the base handler.
            if ((response.CommandType == CommandType.Measure) || (response.CommandType == CommandType.MeasureMTP))
            {
                if (InstrumentCmdParser.GetMeasureResponseFormat(response.ResponseString) ==
                    InstrumentCmdParser.MEAFormats.NoOptional)
                {
                    // MEA_1/2
                    bool isOverRange;
                    double dataValue;
                    uint relativeMeasurementTime;
                    uint xLoc;
                    uint yLoc;
                    uint instrumentIteration;
                    uint refSlot;

                    // parse the command
                    InstrumentCmdParser.ParseRpyMeasureWithNoOptionalParameters(
                        response.ResponseString,
                        out isOverRange,
                        out dataValue,
                        out relativeMeasurementTime,
                        out yLoc,
                        out xLoc,
                        out instrumentIteration,
                        out refSlot);

                    // The excitation wavelength is fixed at 680 for every reading of this step,
                    // whatever filter was used.
                    IMeasurementData data = new MeasurementData
                    {
                        Saturation = isOverRange,                        
                        ExcitationWavelength = 680
                    };

                    // Slot 0 is flagged NoFilterUsed, since SetFilters never stores position 0.
                    // Any other slot must be a key in _filters, or the indexer throws
                    // KeyNotFoundException. For example, filters at positions 2 (520) and 3 (615)
                    // give {2→520, 3→615}, so refSlot 3 yields EmissionWavelength 615.
                    if (refSlot != 0)
                    {
                        data.EmissionWavelength = _filters[(int)refSlot];
                    }
                    else
                    {
                        data.NoFilterUsed = true;
                    }
                    
                    data.MeasurementValue = dataValue;
                    data.RelativeMeasurementTime = (int)relativeMeasurementTime;
                    data.PlateId = this.MeasurementParameters.CurrentPlateId;

                    data.StepID = this.DomainStep.Id;

                    uint xWell, yWell;
                    int xWellPoint, yWellPoint;
                    GetWellAndWellPoint(xLoc, yLoc, out xWell, out yWell, out xWellPoint, out yWellPoint);

                    data.WellX = (int)xWell;
                    data.WellY = (int)yWell;
                    data.WellPointX = xWellPoint;
                    data.WellPointY = yWellPoint;

                    // The instrument's iteration from this reply is stored on the step before
                    // data.Iteration is taken from GetCurrentIteration.
                    this.CurrentInstrumentIteration = (int)instrumentIteration;
                    data.Iteration = this.GetCurrentIteration();

	                response.MeasurementData = data;

					// Returning true marks the reply as handled with MeasurementData set, and the
					// base handler is skipped.
					return true;
                }
            }

            return base.HandleReplyData(response);
        }

        /// <summary>
        /// Maps filter position to wavelength and is filled once by SetFilters. If two filters
        /// share a position, the later one overwrites the earlier.
        /// </summary>
        private readonly IDictionary<int, int> _filters = new Dictionary<int, int>();
        private void SetFilters()
        {
            // For any other step type the as-cast yields null and step.Filters then throws
            // NullReferenceException. A null or empty Filters list leaves _filters empty.
            var step = this.DomainStep as AlphaFilterMeasurementStep;
            if (step.Filters != null && step.Filters.Count > 0)
            {
                foreach(var f in step.Filters)
                {
                    if (f.FilterPosition != 0)
                    {
                        _filters[f.FilterPosition] = f.Wavelength;
                    }
                }
            }
        }
    }
}
