using System;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Platform.Instrument
{
    /// <summary>
    /// A command queued for the instrument.
    /// </summary>
    public interface IInstrumentCommand
    {
        /// <summary>
        /// Type and string of the command.
        /// </summary>
        ICommandInformation CommandInformation { get; }

        /// <summary>
        /// How long to wait for each reply line.
        /// </summary>
        TimeSpan TimeOut { get; }

        /// <summary>
        /// Sends the command.
        /// </summary>
        void Execute();

        /// <summary>
        /// Tells the handlers that the command has executed.
        /// </summary>
        /// <param name="args">Completion of the command.</param>
        void OnExecuted(InstrumentCmdEventArgs args);
    }
}
