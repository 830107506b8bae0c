namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    using System.Collections.Generic;
    using MIP.Platform.Domain;
    using MIP.Reader.Instrument;

    /// <summary>
    /// Base of the executable steps: builds a step's commands and handles their replies.
    /// </summary>
    public abstract class ExecutableVarioskanFlashStepBase : IExecutableStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutableVarioskanFlashStepBase" /> class.
        /// </summary>
        /// <param name="domainStep">Domain step, or null for steps built only from settings.</param>
        /// <param name="singleCmdMaxLength">The maximum number of characters of a single command.</param>
        /// <param name="defaultTimer">Timer that times the step.</param>
        protected ExecutableVarioskanFlashStepBase(IProtocolStep domainStep, uint singleCmdMaxLength, uint defaultTimer)
        {
            this.DomainStep = domainStep;
            this.SingleCmdMaxLength = singleCmdMaxLength;
            this.DefaultTimer = defaultTimer;
        }

        /// <summary>
        /// Gets the domain step.
        /// </summary>
        protected IProtocolStep DomainStep { get; }

        /// <summary>
        /// Gets the maximum number of characters of a single command.
        /// </summary>
        protected uint SingleCmdMaxLength { get; }

        /// <summary>
        /// Gets the timer that times the step.
        /// </summary>
        protected uint DefaultTimer { get; }

        /// <inheritdoc />
        public IEnumerable<ICommandInformation> GetCommands()
        {
            return this.CreateCommands();
        }

        /// <inheritdoc />
        public bool HandleReply(IResponse response)
        {
            return this.HandleReplyData(response);
        }

        /// <summary>
        /// Creates the commands of the step in the order to send them.
        /// </summary>
        /// <returns>The commands.</returns>
        protected abstract IEnumerable<ICommandInformation> CreateCommands();

        /// <summary>
        /// Handles a reply; the base step reads no data from it.
        /// </summary>
        /// <param name="response">The reply.</param>
        /// <returns><c>true</c> if the reply carried data of the step.</returns>
        protected virtual bool HandleReplyData(IResponse response)
        {
            return false;
        }

        /// <summary>
        /// Creates the auto calibrate command.
        /// </summary>
        /// <param name="onOff">Auto calibration on or off.</param>
        /// <param name="measureMethods">Methods to calibrate; null for all.</param>
        /// <returns>Command information</returns>
        protected static ICommandInformation CreateAutoCalibrateCmd(bool onOff, IEnumerable<MeasureMethod> measureMethods = null)
        {
            InstrumentCmdParser.ParseCmdAutoCalibrate(onOff, measureMethods, out var commandType, out var commandString);
            return Command(commandType, commandString);
        }

        /// <summary>
        /// Wraps a formatted command.
        /// </summary>
        /// <param name="commandType">Command type.</param>
        /// <param name="commandString">Command string.</param>
        /// <returns>Command information</returns>
        protected static ICommandInformation Command(CommandType commandType, string commandString)
        {
            return new CommandInformation { CommandType = commandType, CommandString = commandString };
        }
    }
}
