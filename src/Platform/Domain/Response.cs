namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// A reply line of the instrument and what was read from it.
    /// </summary>
    public class Response : IResponse
    {
        /// <inheritdoc />
        public CommandType CommandType { get; set; }

        /// <inheritdoc />
        public string ResponseString { get; set; }

        /// <inheritdoc />
        public bool IsError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the command ended with a warning.
        /// </summary>
        public bool IsWarning { get; set; }

        /// <summary>
        /// Gets or sets whether this is the final reply of its command.
        /// </summary>
        public bool IsExecuted { get; set; }

        /// <summary>
        /// Gets or sets the status code of the final reply.
        /// </summary>
        public uint CompletionStatusCode { get; set; }

        /// <inheritdoc />
        public bool HasData { get; set; }

        /// <inheritdoc />
        public IMeasurementData MeasurementData { get; set; }

        /// <inheritdoc />
        public decimal? OxygenLevel { get; set; }

        /// <inheritdoc />
        public decimal? CarbonDioxideLevel { get; set; }

        /// <inheritdoc />
        public RunLogData RunLogData { get; set; }
    }
}
