namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Result of one startup check of the instrument.
    /// </summary>
    public class StartupCheckItem
    {
        /// <summary>
        /// Creates the result of a check.
        /// </summary>
        /// <param name="id">Check id.</param>
        /// <param name="status">Result.</param>
        public StartupCheckItem(int id, CheckStatus status)
        {
            Id = id;
            Status = status;
        }

        /// <summary>Check id.</summary>
        public int Id { get; }

        /// <summary>Result.</summary>
        public CheckStatus Status { get; }

        /// <summary>Name of the check.</summary>
        public string Description { get; set; }
    }
}
