namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// A reply line of the instrument and what was read from it.
    /// </summary>
    public interface IResponse
    {
        /// <summary>
        /// Gets the type of the command that the reply belongs to.
        /// </summary>
        CommandType CommandType { get; }

        /// <summary>
        /// Gets the reply line.
        /// </summary>
        string ResponseString { get; }

        /// <summary>
        /// Gets a value indicating whether the command ended with an error.
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Gets a value indicating whether the reply carries data.
        /// </summary>
        bool HasData { get; }

        /// <summary>
        /// Gets or sets the measurement read from the reply.
        /// </summary>
        IMeasurementData MeasurementData { get; set; }

        /// <summary>
        /// Gets or sets the oxygen level in percent read from the reply.
        /// </summary>
        decimal? OxygenLevel { get; set; }

        /// <summary>
        /// Gets or sets the carbon dioxide level in percent read from the reply.
        /// </summary>
        decimal? CarbonDioxideLevel { get; set; }

        /// <summary>
        /// Gets or sets the entry for the run log.
        /// </summary>
        RunLogData RunLogData { get; set; }
    }
}
