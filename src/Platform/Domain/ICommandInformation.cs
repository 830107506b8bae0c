namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// A command to send to the instrument.
    /// </summary>
    public interface ICommandInformation
    {
        /// <summary>
        /// Gets the type of the command.
        /// </summary>
        CommandType CommandType { get; }

        /// <summary>
        /// Gets the command line to send.
        /// </summary>
        string CommandString { get; }
    }
}
