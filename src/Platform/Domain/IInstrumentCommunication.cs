using System;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// The line to the reader: takes command strings and gives back the reply lines.
    /// </summary>
    public interface IInstrumentCommunication
    {
        /// <summary>
        /// Sends one command line to the reader.
        /// </summary>
        /// <param name="command">Command line.</param>
        void SendCommand(string command);

        /// <summary>
        /// Reads the next reply line of the reader.
        /// </summary>
        /// <param name="timeout">How long to wait for a line.</param>
        /// <returns>The line, or <c>null</c> when none came within the time.</returns>
        string ReadLine(TimeSpan timeout);
    }
}
