namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// A command to send to the instrument.
    /// </summary>
    public class CommandInformation : ICommandInformation
    {
        /// <inheritdoc />
        public CommandType CommandType { get; set; }

        /// <inheritdoc />
        public string CommandString { get; set; }
    }
}
