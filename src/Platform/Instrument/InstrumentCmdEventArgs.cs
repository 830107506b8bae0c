using System;

namespace Brimerel.MIP.Platform.Instrument
{
    /// <summary>
    /// Completion of an executed command.
    /// </summary>
    public class InstrumentCmdEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the InstrumentCmdEventArgs class.
        /// </summary>
        /// <param name="isError">The command ended with an error.</param>
        /// <param name="isWarning">The command ended with a warning.</param>
        /// <param name="completionStatusCode">Status code of the command.</param>
        public InstrumentCmdEventArgs(bool isError, bool isWarning, int completionStatusCode)
        {
            IsError = isError;
            IsWarning = isWarning;
            CompletionStatusCode = completionStatusCode;
        }

        /// <summary>
        /// The command ended with an error.
        /// </summary>
        public bool IsError { get; private set; }

        /// <summary>
        /// The command ended with a warning.
        /// </summary>
        public bool IsWarning { get; private set; }

        /// <summary>
        /// Status code of the command.
        /// </summary>
        public int CompletionStatusCode { get; private set; }
    }
}
