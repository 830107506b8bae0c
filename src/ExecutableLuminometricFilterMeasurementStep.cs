/*
 * Turns a luminometric filter measurement step into the instrument command list, and turns measure
 * replies into measurement data. The domain step's Normal flag selects the mode. In normal mode no
 * filters are selected and FilterPositions is empty; otherwise the step's filters are selected by
 * position. Filter positions are indexed into _filters at construction, so HandleReplyData can map
 * a reply's reference slot to an emission wavelength. The dynamic-range and aperture commands come
 * from ExecutableFilterMeasurementStepBase.
 */
namespace Brimerel.MIP.Reader.Alpha.Instrument
{
	using System.Collections.Generic;
	using MIP.Platform.Domain;
	using MIP.Reader.Domain;
	using MIP.Reader.VarioskanFlash.Instrument;

	/// <summary>
	/// Executable step of Measurement with FilterMode
	/// </summary>
	public class ExecutableLuminometricFilterMeasurementStep : ExecutableFilterMeasurementStepBase
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableLuminometricFilterMeasurementStep" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
        public ExecutableLuminometricFilterMeasurementStep(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
            // Runs after the base constructor because it reads DomainStep. _filters is filled from
            // the step's filters whatever the Normal flag says.
            SetFilters();
        }

        /// <inheritdoc />
        protected override MeasureMethod MeasureMethod
	    {
            // Matches the LUM_Flash that ExecutableStepCreator.GetMeasurementMethod returns for
            // LuminometricFilterMeasurement.
            get { return MeasureMethod.LUM_Flash; }
        }
		
        /// <inheritdoc />
		protected override bool UseSmallerAperture
		{
			// Read without .Value, unlike the Alpha step; the cast throws InvalidCastException for
			// any other step type.
			get { return ((LuminometricMeasurementStep)this.DomainStep).UseSmallerAperture; }
		}

        /// <summary>
        /// Gets a value indicating whether normal mode is used
        /// </summary>
        protected bool IsNormalMode
	    {
            get { return ((LuminometricMeasurementStep)this.DomainStep).Normal; }
	    }

        /// <summary>
        /// Gets a list of filter positions for the measurement
        /// </summary>
        protected IList<uint> FilterPositions
        {
            get
            {
                var step = (LuminometricMeasurementStep)this.DomainStep;
                var positions = new List<uint>();

                // Normal mode yields an empty list. Otherwise there is one position per filter, in
                // GetFilters order, including any at position 0.
                if (!step.Normal)
                {
                    var filters = step.GetFilters();
                    foreach (var filter in filters)
                    {
                        positions.Add((uint)filter.FilterPosition);
                    }
                }

                return positions;
            }
        }

        /// <summary>
        /// Gets the dynamic range of the current step
        /// </summary>
        protected LuminometricDynamicRangeType DynamicRange
	    {
            get { return ((LuminometricMeasurementStep)this.DomainStep).LuminoModuleDynamicRange; }
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
	    {
            // Same order as the Alpha step, except that dynamic-range commands replace the Alpha
            // timing command. The order is: settle delay, plate and measure points, method,
            // parameters, filters, dynamic range, aperture, the optional auto-calibrate and
            // dispenser commands, then the measure command and the closing settle delay.
            List<ICommandInformation> commands = new List<ICommandInformation>();

            // Settle Delay
            this.HandleSettleDelay(commands, Phase.Before);

			// step commands
			commands.Add(this.CreateDefinePlateCmd());
	        commands.AddRange(this.CreateSelectMeasurePointsCmd());

	        commands.Add(this.CreateSelectMeasurementMethodCmd());

			commands.Add(this.CreateSetMeasurementParametersCmd());
			commands.Add(this.CreateWavelengthSelectionCmd());
            // Filter selection comes before the dynamic-range commands, which in turn put the
            // expanded-range flag before any PMT voltage.
            commands.AddRange(CreateSelectDynamicRangeCmds(this.DynamicRange));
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
			
			commands.Add(this.CreateMeasureCmd());			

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
            // Normal mode sends an explicit no-filter command rather than a filter selection with
            // an empty position list.
            if (this.IsNormalMode)
            {
                InstrumentCmdParser.ParseCmdSetLuminoModuleNoFilters(
                    out commandType,
                    out commandString);

                return new CommandInformation
                {
                    CommandType = commandType,
                    CommandString = commandString
                };
            }
            
            InstrumentCmdParser.ParseCmdSelectLuminoModuleFilters(this.FilterPositions, out commandType, out commandString);

            return new CommandInformation
            {
                CommandType = commandType,
                CommandString = commandString
            };
        }

        /// <inheritdoc />
        protected override bool HandleReplyData(IResponse response)
        {
            if ((response.CommandType == CommandType.Measure) || (response.CommandType == CommandType.MeasureMTP))
            {
                // Only NoOptional-format Measure and MeasureMTP replies are parsed here;
                // everything else goes to the base handler.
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

                    // No excitation wavelength is set for luminometric readings, unlike the Alpha
                    // step, which fixes it.
                    IMeasurementData data = new MeasurementData
                    {
                        Saturation = isOverRange,
                    };

                    // Slot 0 is reported as NoFilterUsed. Any other slot must be a position stored
                    // by SetFilters, or the dictionary indexer throws KeyNotFoundException.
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

                    // The instrument's iteration from this reply is stored before
                    // GetCurrentIteration is read into the data.
                    this.CurrentInstrumentIteration = (int)instrumentIteration;
                    data.Iteration = this.GetCurrentIteration();

	                response.MeasurementData = data;

					return true;
                }
            }

            return base.HandleReplyData(response);
        }

        /// <summary>
        /// Maps filter position to wavelength. Position 0 is never stored, and a repeated position
        /// keeps the last filter's wavelength.
        /// </summary>
        private readonly IDictionary<int, int> _filters = new Dictionary<int, int>();
        private void SetFilters()
        {
            // A domain step of another type makes the as-cast null, and step.Filters then throws
            // NullReferenceException. A null or empty Filters list leaves the map empty.
            var step = this.DomainStep as LuminometricMeasurementStep;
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
