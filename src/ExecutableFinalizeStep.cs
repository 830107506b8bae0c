namespace Brimerel.MIP.Reader.Alpha.Instrument
{
	using System.Collections.Generic;
	using MIP.Platform.Domain;
	using MIP.Reader.VarioskanFlash.Instrument;

	/// <summary>
	/// Class implements IExecutableStep for Alpha.
	/// </summary>
	public class ExecutableFinalizeStep : Brimerel.MIP.Reader.VarioskanFlash.Instrument.ExecutableFinalizeStep
	{
        #region ctor

        /// <summary>
		/// Initializes a new instance of the <see cref="ExecutableFinalizeStep" /> class.
		/// </summary>
		/// <param name="domainStep">IProtocolStep.</param>
		/// <param name="singleCmdMaxLength">The maximum number of bytes for a single command.</param>
		/// <param name="isIncubatorInstalled">Incubator state</param>
		/// <param name="isGasInstalled">Gas state</param>
		public ExecutableFinalizeStep(IProtocolStep domainStep, uint singleCmdMaxLength, uint defaultTimer, bool isIncubatorInstalled, bool isGasInstalled)
            : base(domainStep, singleCmdMaxLength, defaultTimer, isIncubatorInstalled)
        {
            // The base class takes no gas flag, so it is kept here for CreateCommands.
            _isGasInstalled = isGasInstalled;
        }
        #endregion

		#region protected methods

		/// <inheritdoc />
		protected override IEnumerable<ICommandInformation> CreateCommands()
		{
			// The base commands come first. The gas status query and the error check are added
			// after them, so the error check is always the last command.
			List<ICommandInformation> commands = this.CreateBaseCommands();

			if (_isGasInstalled)
			{
                commands.Add(CreateGetGasCmd());
            }

			commands.Add(CreateCheckErrorsCmd());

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
        #endregion private methods

        #region Fields

        private bool _isGasInstalled;

	    #endregion Fields
	}
}
