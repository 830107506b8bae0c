namespace Brimerel.MIP.Reader.Alpha.Instrument
{
	using System;
	using System.Collections.Generic;
	using MIP.Platform.Domain;
	using MIP.Reader.VarioskanFlash.Instrument;

	/// <summary>
	/// Class implements IExecutableStep for Cassiopeia 1 sample MIP.Reader.Alpha.Instrument.
	/// </summary>
	public class ExecutableInitStep : Brimerel.MIP.Reader.VarioskanFlash.Instrument.ExecutableInitStep
	{
        #region ctor

        /// <summary>
		/// Initializes a new instance of the <see cref="ExecutableInitStep" /> class.
		/// </summary>
		/// <param name="domainStep">IProtocolStep. Alpha has no corresponding domain step</param>
		/// <param name="singleCmdMaxLength">The maximum number of bytes for a single command.</param>
		/// <param name="defaultTimer">Timer Id to be used as measurement time if not overridden by step</param>
        /// <param name="plateAcceleration">Plate acceleration value</param>
        /// <param name="settleDelay">Settle Delay</param>
        /// <param name="useOpticalResponseCorrection">Optical response correction state</param>
        /// <param name="isIncubatorInstalled">Incubator state</param>
        /// <param name="isGasInstalled">Gas state</param>
		public ExecutableInitStep(
            IProtocolStep domainStep, 
            uint singleCmdMaxLength, 
            uint defaultTimer,
            uint plateAcceleration,
			TimeSpan settleDelay,
            bool useOpticalResponseCorrection = false,
            bool isIncubatorInstalled = true,
			bool isGasInstalled = true)
			: base(domainStep, singleCmdMaxLength, defaultTimer, plateAcceleration, settleDelay, useOpticalResponseCorrection, isIncubatorInstalled)
        {
	        // This defaults to true, unlike the creator's default of false. The creator always
	        // passes the flag explicitly.
	        this.IsGasInstalled = isGasInstalled;
        }
        #endregion

		#region protected properties

		/// <summary>
		/// Gets or sets a value indicating whether gas is installed
		/// </summary>
		protected bool IsGasInstalled { get; set; }
		#endregion

		#region protected methods

		/// <inheritdoc />
		protected override IEnumerable<ICommandInformation> CreateCommands()
		{
			// This relies on the base returning a List. If it does not, the as-cast gives null and
			// Add throws.
			var commands = base.CreateCommands() as List<ICommandInformation>;

			if (this.IsGasInstalled)
            {
                commands.Add(CreateGetGasCmd());
            }

			return commands;
        }

		#endregion

		#region private methods
        private ICommandInformation CreateGetGasCmd()
        {
			CommandType commandtype;
			string cmdString;

            InstrumentCmdParser.FormatGetGasControlStatusCommand(out commandtype, out cmdString);

			return new CommandInformation { CommandType = commandtype, CommandString = cmdString };
        }
        #endregion
	}
}
