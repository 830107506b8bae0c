namespace Brimerel.MIP.Reader.Alpha.Instrument
{
	using MIP.Platform.Domain;
	using MIP.Reader.VarioskanFlash.Instrument;

	/// <summary>
	/// Class implements currently the execution of a shake instruction for MIP.Reader.Alpha.Instrument instrument.
	/// </summary>
	public class ExecutableBackgroudShakeStep : Brimerel.MIP.Reader.VarioskanFlash.Instrument.ExecutableBackgroudShakeStep
	{
		#region c_tor

		/// <summary>
		/// Initializes a new instance of the <see cref="ExecutableBackgroudShakeStep" /> class.
		/// </summary>
		/// <param name="domainStep">IProtocolStep.
		/// </param>
		/// <param name="onOff">     On / Off flag.
		/// </param>
		/// <param name="singleCmdMaxLength">The maximum number of bytes for a single command.
		/// </param>
		public ExecutableBackgroudShakeStep(
			IProtocolStep domainStep,
			bool onOff,
			uint singleCmdMaxLength,
			uint defaultTimer,
			uint numberOfWells,
			PlateTemplateType plateType) :
			base(domainStep, onOff, singleCmdMaxLength, defaultTimer, numberOfWells, plateType)
		{
		}

		#endregion c_tor

		#region protected methods

		/// <inheritdoc />
		protected override void ParseCmdStopShake(out CommandType commandType, out string commandString)
		{
			InstrumentCmdParser.ParseCmdStopShake(
				out commandType,
				out commandString);
		}

		/// <inheritdoc />
		protected override void ParseCmdShake(int? amplitude, out CommandType commandType, out string commandString)
		{		    
			// Amplitude.Value throws if no amplitude is given. The first argument is always 0, and
			// the frequency is converted from RPM to Hz and then cut to ushort.
			InstrumentCmdParser.ParseCmdShake(
				0,
				this.OnTime,
				this.OffTime,
				(ushort)amplitude.Value,
				(ushort)Platform.Common.CommonHelpers.RPMToHz(this.FrequencyRPM),
				this.Mode,
				out commandType,
				out commandString);
		}

		#endregion protected methods
	}
}
