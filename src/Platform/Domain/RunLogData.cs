namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// An entry for the run log.
    /// </summary>
    public class RunLogData
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        public string Message { get; set; }
    }
}
