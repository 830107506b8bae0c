namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// The log of the host.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Writes one line to the log.
        /// </summary>
        /// <param name="message">Line to write.</param>
        void Write(string message);
    }
}
