namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MIP.Platform.Domain;
    using MIP.Reader.Domain;

    /// <summary>
    /// Base of the steps that measure or dispense over the plate: the shared command sequence and reply handling.
    /// </summary>
    public abstract class ExecutablePlateMeasurementStepBase : ExecutableVarioskanFlashStepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutablePlateMeasurementStepBase" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
        protected ExecutablePlateMeasurementStepBase(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters.DomainStep, measurementParameters.SingleCmdMaxLength, measurementParameters.DefaultTimer)
        {
            this.MeasurementParameters = measurementParameters;
        }

        /// <summary>
        /// Gets the parameters of the measurement.
        /// </summary>
        protected MeasurementParameterContainer MeasurementParameters { get; }

        /// <summary>
        /// Gets the measure method of the step; by default the one the creator chose.
        /// </summary>
        protected virtual MeasureMethod MeasureMethod => this.MeasurementParameters.MeasureMethod;

        /// <summary>
        /// Gets the sampling time sent with the measurement parameters; 0 lets the instrument use its own.
        /// </summary>
        protected virtual ulong SamplingTime => 0;

        /// <summary>
        /// Gets a value indicating whether the instrument runs the kinetic loop.
        /// </summary>
        protected bool IsKineticLoopHandledInInstrument => this.MeasurementParameters.KineticLoopStep != null;

        /// <summary>
        /// Gets a value indicating whether the step dispenses.
        /// </summary>
        protected bool IsDispenseStep => this.MeasurementParameters.DispenseSteps.Count > 0;

        /// <summary>
        /// Gets or sets the iteration that the instrument reported last.
        /// </summary>
        protected int CurrentInstrumentIteration { get; set; }

        /// <summary>
        /// Gets the excitation and emission wavelength (0: none) of each reference slot from 1, for the replies.
        /// </summary>
        protected List<Tuple<int, int>> SlotWavelengths { get; } = new List<Tuple<int, int>>();

        /// <summary>
        /// Gets the iteration of a reading: the caller's loop iteration plus the instrument's.
        /// </summary>
        /// <returns>The iteration.</returns>
        protected int GetCurrentIteration()
        {
            return (int)this.MeasurementParameters.CurrentIteration + this.CurrentInstrumentIteration;
        }

        /// <summary>
        /// Adds the settle delay: before the step's commands, and after them when the step dispenses.
        /// </summary>
        /// <param name="commands">Commands of the step.</param>
        /// <param name="phase">Point of the command building.</param>
        protected void HandleSettleDelay(List<ICommandInformation> commands, Phase phase)
        {
            if (this.MeasurementParameters.SettleDelay > TimeSpan.Zero && (phase == Phase.Before || this.IsDispenseStep))
            {
                InstrumentCmdParser.ParseCmdSettleDelay(this.MeasurementParameters.SettleDelay, out var commandType, out var commandString);
                commands.Add(Command(commandType, commandString));
            }
        }

        /// <summary>
        /// Creates the define plate command.
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateDefinePlateCmd()
        {
            var dims = this.MeasurementParameters.Dimensions;
            InstrumentCmdParser.ParseCmdDefinePlate(this.MeasurementParameters.PlateType, (uint)(dims.Columns * dims.Rows), out var commandType, out var commandString);
            return Command(commandType, commandString);
        }

        /// <summary>
        /// Creates the measure point commands: every point of every well, row by row, split so that no
        /// command passes the single command length.
        /// </summary>
        /// <returns>Command information</returns>
        protected IEnumerable<ICommandInformation> CreateSelectMeasurePointsCmd()
        {
            var dims = this.MeasurementParameters.Dimensions;
            var n = this.MeasurementParameters.PointsPerWell;
            var commands = new List<ICommandInformation>();
            var chunk = new List<Tuple<uint, uint>>();
            var length = InstrumentCmdParser.CommandTypeToString(CommandType.MeasurePoints).Length;
            for (uint y = 1; y <= dims.Rows * n; y++)
            {
                for (uint x = 1; x <= dims.Columns * n; x++)
                {
                    var pointLength = $" {x} {y}".Length;
                    if (chunk.Count > 0 && length + pointLength > this.SingleCmdMaxLength)
                    {
                        commands.Add(CreateSelectMeasurePointsCmd(chunk));
                        chunk.Clear();
                        length = InstrumentCmdParser.CommandTypeToString(CommandType.MeasurePoints).Length;
                    }
                    chunk.Add(Tuple.Create(x, y));
                    length += pointLength;
                }
            }
            commands.Add(CreateSelectMeasurePointsCmd(chunk));
            return commands;
        }

        /// <summary>
        /// Creates the select measurement method command for the step's method.
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateSelectMeasurementMethodCmd()
        {
            InstrumentCmdParser.ParseCmdSelectMeasurementMethod(this.MeasureMethod, out var commandType, out var commandString);
            return Command(commandType, commandString);
        }

        /// <summary>
        /// Creates the measurement parameters command: timer, sampling time, the kinetic loops that the
        /// instrument runs and the readings per well.
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateSetMeasurementParametersCmd()
        {
            InstrumentCmdParser.ParseCmdSetMeasurementParameters(
                this.DefaultTimer,
                this.SamplingTime,
                this.MeasurementParameters.KineticLoopStep?.Iterations ?? 1,
                this.MeasurementParameters.WellLoopStep?.Iterations ?? 1,
                out var commandType,
                out var commandString);
            return Command(commandType, commandString);
        }

        /// <summary>
        /// Creates the auto prime command for the dispensers that the step uses.
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateSetAutoPrimeCmd()
        {
            InstrumentCmdParser.ParseCmdSetAutoPrime(this.MeasurementParameters.DispenseSteps.Select(d => d.Dispenser).Distinct(), out var commandType, out var commandString);
            return Command(commandType, commandString);
        }

        /// <summary>
        /// Creates the dispenser parameters command of each dispense.
        /// </summary>
        /// <returns>Command information</returns>
        protected IEnumerable<ICommandInformation> CreateSetDispenserParametersCmd()
        {
            return this.MeasurementParameters.DispenseSteps.Select(d =>
            {
                InstrumentCmdParser.ParseCmdSetDispenserParameters(d.Dispenser, d.Volume, d.Speed, out var commandType, out var commandString);
                return Command(commandType, commandString);
            }).ToList();
        }

        /// <summary>
        /// Creates the measure command.
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateMeasureCmd()
        {
            InstrumentCmdParser.ParseCmdMeasure(out var commandType, out var commandString);
            return Command(commandType, commandString);
        }

        /// <summary>
        /// Creates the select wavelengths command from the slot wavelengths.
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateSelectSlotWavelengthsCmd()
        {
            InstrumentCmdParser.ParseCmdSelectWavelengths(this.SlotWavelengths, out var commandType, out var commandString);
            return Command(commandType, commandString);
        }

        /// <summary>
        /// Sets one slot per wavelength of the spectrum of the domain step and creates the select spectrum command.
        /// </summary>
        /// <param name="fixedWavelength">The wavelength that stays fixed; 0 for none.</param>
        /// <param name="scanEmission"><c>true</c> if the emission wavelength is scanned, otherwise the excitation.</param>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateSelectSpectrumCmd(int fixedWavelength, bool scanEmission)
        {
            var step = (WavelengthMeasurementStep)this.DomainStep;
            var stepSize = Math.Max(1, step.StepSize);
            this.SlotWavelengths.Clear();
            for (var w = step.StartWavelength; w <= step.EndWavelength; w += stepSize)
            {
                this.SlotWavelengths.Add(scanEmission ? Tuple.Create(fixedWavelength, w) : Tuple.Create(w, fixedWavelength));
            }
            InstrumentCmdParser.ParseCmdSelectSpectrum(step.StartWavelength, step.EndWavelength, stepSize, fixedWavelength, out var commandType, out var commandString);
            return Command(commandType, commandString);
        }

        /// <summary>
        /// Gets the well of a reply's location and the point inside it; locations count from 1 over every point of the plate.
        /// </summary>
        protected void GetWellAndWellPoint(uint xLoc, uint yLoc, out uint xWell, out uint yWell, out int xWellPoint, out int yWellPoint)
        {
            var n = this.MeasurementParameters.PointsPerWell;
            xWell = (xLoc - 1) / n + 1;
            yWell = (yLoc - 1) / n + 1;
            xWellPoint = (int)((xLoc - 1) % n);
            yWellPoint = (int)((yLoc - 1) % n);
        }

        /// <summary>
        /// Creates the commands that select the wavelengths of the measurement: by default those of the slots.
        /// </summary>
        /// <returns>The commands.</returns>
        protected virtual IEnumerable<ICommandInformation> CreateSelectOpticsCmds()
        {
            return new[] { this.CreateSelectSlotWavelengthsCmd() };
        }

        /// <inheritdoc />
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            var commands = new List<ICommandInformation>();
            this.HandleSettleDelay(commands, Phase.Before);
            commands.Add(this.CreateDefinePlateCmd());
            commands.AddRange(this.CreateSelectMeasurePointsCmd());
            commands.Add(this.CreateSelectMeasurementMethodCmd());
            commands.Add(this.CreateSetMeasurementParametersCmd());
            commands.AddRange(this.CreateSelectOpticsCmds());
            if (this.IsKineticLoopHandledInInstrument)
            {
                commands.Add(CreateAutoCalibrateCmd(true));
            }
            if (this.IsDispenseStep)
            {
                commands.Add(this.CreateSetAutoPrimeCmd());
                commands.AddRange(this.CreateSetDispenserParametersCmd());
            }
            commands.Add(this.CreateMeasureCmd());
            this.HandleSettleDelay(commands, Phase.After);
            return commands;
        }

        /// <summary>
        /// Turns a measure reply of the format NoOptional into MeasurementData with the wavelengths of its slot.
        /// </summary>
        /// <param name="response">The reply.</param>
        /// <returns><c>true</c> if the reply carried a reading.</returns>
        protected override bool HandleReplyData(IResponse response)
        {
            if (response.CommandType != CommandType.Measure || InstrumentCmdParser.GetMeasureResponseFormat(response.ResponseString) != InstrumentCmdParser.MEAFormats.NoOptional)
            {
                return base.HandleReplyData(response);
            }
            InstrumentCmdParser.ParseRpyMeasureWithNoOptionalParameters(response.ResponseString, out var isOverRange, out var dataValue, out var time, out var yLoc, out var xLoc, out var iteration, out var refSlot);
            this.GetWellAndWellPoint(xLoc, yLoc, out var xWell, out var yWell, out var xWellPoint, out var yWellPoint);
            this.CurrentInstrumentIteration = (int)iteration;
            var data = new MeasurementData
            {
                Saturation = isOverRange,
                NoFilterUsed = refSlot == 0,
                MeasurementValue = dataValue,
                RelativeMeasurementTime = (int)time,
                PlateId = this.MeasurementParameters.CurrentPlateId,
                StepID = this.DomainStep.Id,
                WellX = (int)xWell,
                WellY = (int)yWell,
                WellPointX = xWellPoint,
                WellPointY = yWellPoint,
                Iteration = this.GetCurrentIteration()
            };
            if (refSlot != 0)
            {
                data.ExcitationWavelength = this.SlotWavelengths[(int)refSlot - 1].Item1;
                data.EmissionWavelength = this.SlotWavelengths[(int)refSlot - 1].Item2;
            }
            response.MeasurementData = data;
            return true;
        }

        private static ICommandInformation CreateSelectMeasurePointsCmd(IEnumerable<Tuple<uint, uint>> points)
        {
            InstrumentCmdParser.ParseCmdSelectMeasurePoints(points, out var commandType, out var commandString);
            return Command(commandType, commandString);
        }
    }
}
