using System;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Platform.Instrument
{
    /// <summary>
    /// A command whose action sends it to the instrument.
    /// </summary>
    public class InstrumentCommand : IInstrumentCommand
    {
        private readonly Action _execute;

        /// <summary>
        /// Initializes a new instance of the InstrumentCommand class.
        /// </summary>
        /// <param name="commandInformation">Type and string of the command.</param>
        /// <param name="execute">Action that sends the command.</param>
        /// <param name="timeOut">How long to wait for each reply line.</param>
        public InstrumentCommand(ICommandInformation commandInformation, Action execute, TimeSpan timeOut)
        {
            CommandInformation = commandInformation;
            _execute = execute;
            TimeOut = timeOut;
        }

        /// <summary>
        /// Raised when the command has executed, with <see cref="InstrumentCmdEventArgs"/>.
        /// </summary>
        public event EventHandler Executed;

        /// <inheritdoc />
        public ICommandInformation CommandInformation { get; private set; }

        /// <inheritdoc />
        public TimeSpan TimeOut { get; private set; }

        /// <inheritdoc />
        public void Execute()
        {
            _execute();
        }

        /// <inheritdoc />
        public void OnExecuted(InstrumentCmdEventArgs args)
        {
            Executed?.Invoke(this, args);
        }
    }
}
