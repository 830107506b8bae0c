/*
 * Gives filter-mode measurement steps two shared command builders, one for the luminometric
 * dynamic range and one for the detection aperture. When a subclass reports UseSmallerAperture,
 * the plate's well count (columns times rows) picks a default from CommonConst.SupportedApertures.
 * The next larger supported value is then used, falling back to the default if there is none.
 * Otherwise the instrument is told to choose the aperture automatically. Subclasses supply
 * UseSmallerAperture and add these commands to their own command lists.
 */
namespace Brimerel.MIP.Reader.Alpha.Instrument
{
	using System.Collections.Generic;
	using MIP.Reader.Alpha.Domain;
	using MIP.Reader.Domain;
	using MIP.Platform.Domain;
	using MIP.Reader.VarioskanFlash.Instrument;

	/// <summary>
	/// Class implements IExecutableStep for FilterMode based measurement steps
	/// </summary>
	public abstract class ExecutableFilterMeasurementStepBase : ExecutablePlateMeasurementStepBase
	{

		/// <summary>
		/// Gets a value indicating whether to use smaller aperture size
		/// </summary>
		protected abstract bool UseSmallerAperture { get; }
        #region protected

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableFilterMeasurementStepBase" /> class.
        /// </summary>
        /// <param name="measurementParameters">Parameters for all measurements</param>
        protected ExecutableFilterMeasurementStepBase(MeasurementParameterContainer measurementParameters)
            : base(measurementParameters)
        {
        }

        /// <summary>
        /// Creates the specific Measure Command
        /// </summary>
        /// <param name="dynamicRange">Luminometric dynamic range to set parameter command</param>
        /// <returns>Command information</returns>
        protected static IEnumerable<ICommandInformation> CreateSelectDynamicRangeCmds(LuminometricDynamicRangeType dynamicRange)
        {
            // Always returns at least one command, and the expanded-range command is always first.
            List<ICommandInformation> commands = new List<ICommandInformation>();

            CommandType commandType;
            string commandString;

            // Extended needs only the expanded-range flag switched on. Every other range switches
            // it off and then also sets a PMT voltage for that range, giving two commands.
            if (dynamicRange == LuminometricDynamicRangeType.Extended)
            {
                InstrumentCmdParser.SetExpandedDynamicRange(
                    true,
                    out commandType,
                    out commandString);

                // tell expanded dynamic range, before PMT voltage might compete
                CommandInformation cmd = new CommandInformation { CommandType = commandType, CommandString = commandString };
                commands.Add(cmd);
            }
            else
            {
                InstrumentCmdParser.SetExpandedDynamicRange(
                    false,
                    out commandType,
                    out commandString);

	            // tell expanded dynamic range, before PMT voltage might compete
	            CommandInformation cmd = new CommandInformation { CommandType = commandType, CommandString = commandString };
	            commands.Add(cmd);

	            // empiric set standard, because normal mode has big photon values
                InstrumentCmdParser.ParseCmdSetPmtVoltage(dynamicRange, out commandType, out commandString);

	            cmd = new CommandInformation { CommandType = commandType, CommandString = commandString };
                commands.Add(cmd);
            }

            return commands;
        }

        /// <summary>
        /// Get command to select aperture size
        /// </summary>
        /// <returns>Command information</returns>
        protected ICommandInformation CreateSelectApertureCmd()
        {
            CommandType commandType;
            string commandString;

            if (this.UseSmallerAperture)
            {
                // The well count is Columns × Rows; for example, 8 rows by 12 columns gives 96.
                var dims = this.MeasurementParameters.Dimensions;
                InstrumentCmdParser.FormatSetLatModuleApertureCommand(
                    GetSmallerAperture((int)(dims.Columns * dims.Rows)),
                    out commandType,
                    out commandString);
            }
            else
            {
                // Without the smaller-aperture option no aperture value is computed, and the
                // automatic command carries no size.
                InstrumentCmdParser.FormatSetAutomaticLatModuleApertureCommand(
                    out commandType,
                    out commandString);
            }

            return new CommandInformation { CommandType = commandType, CommandString = commandString };
        }
        #endregion
        #region private

        /// <summary>
        /// Returns the nearest value strictly beyond startValue: the smallest value above it, or
        /// with reverseDirection the largest value below it. Returns -1 when startValue is 0 or
        /// negative, or when no value lies beyond it. For example, with {24, 96, 384} and start 96,
        /// forward gives 384 and reverse gives 24; start 384 forward gives -1.
        /// </summary>
        private static int FindNextValue(IEnumerable<int> collection, int startValue, bool reverseDirection)
        {
            if (startValue > 0)
            {
                int? result = null;

                if (reverseDirection)
                {
                    foreach (var value in collection)
                    {
                        if (value < startValue)
                        {
                            if(result.HasValue)
                            {
                                if(value > result.Value)
                                {
                                    result = value;
                                }
                            }
                            else
                            {
                                result = value;
                            }
                        }
                    }                    
                }
                else
                {
                    foreach (var value in collection)
                    {
                        if (value > startValue)
                        {
                            if (result.HasValue)
                            {
                                if (value < result.Value)
                                {
                                    result = value;
                                }
                            }
                            else
                            {
                                result = value;
                            }
                        }
                    }                    
                }

                if(result.HasValue)
                {
                    return result.Value;
                }
            }

            return -1;
        }

        /// <summary>
        /// An exact match is returned at once. Otherwise the smallest value at or above wellCount
        /// is kept; only if every value is below wellCount does the largest of them win. For
        /// example, with {24, 96, 384}, 48 wells give 96 and 500 wells give 384. An empty
        /// collection gives -1.
        /// </summary>
        private static int GetDefaultAperture(int wellCount, IEnumerable<int> supportedApertures)
        {
            int? smallestApertureForWell = null;

            foreach (var aperture in supportedApertures)
            {
                if(aperture == wellCount)
                {
                    return aperture;
                }

                if (smallestApertureForWell.HasValue)
                {
                    // Once the candidate is at or above wellCount, a value below wellCount can
                    // never replace it.
                    if (aperture >= wellCount)
                    {
                        if( smallestApertureForWell.Value >= wellCount)
                        {
                            if(aperture < smallestApertureForWell.Value )
                            {
                                smallestApertureForWell = aperture;
                            }
                        }
                        else
                        {
                            smallestApertureForWell = aperture;
                        }
                    }
                    else if(smallestApertureForWell.Value < wellCount)
                    {
                        if (aperture > smallestApertureForWell.Value)
                        {
                            smallestApertureForWell = aperture;
                        }
                    }
                }
                else
                {
                    smallestApertureForWell = aperture;
                }
            }

            if (smallestApertureForWell.HasValue)
            {
                return smallestApertureForWell.Value;
            }

            return -1;
        }

        /// <summary>
        /// For example, with {24, 96, 384} and 48 wells the default is 96 and the next larger value
        /// 384 is returned. With 500 wells the default 384 has no larger value, so FindNextValue
        /// returns -1 and 384 is kept. An empty list makes both helpers return -1.
        /// </summary>
        private static int GetSmallerAperture(int wellCount)
        {
            var supportedApertures = CommonConst.SupportedApertures;

            var defaultAperture = GetDefaultAperture(wellCount, supportedApertures);

            var smallerAperture = FindNextValue(supportedApertures, defaultAperture, false);

            // fallback on default
            if (smallerAperture > 0)
            {
                return smallerAperture;
            }

            return defaultAperture;
        }
        #endregion
	}
}
