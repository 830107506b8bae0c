namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// A loop that measures each well repeatedly before moving to the next one.
    /// </summary>
    public class WellLoopStep
    {
        /// <summary>
        /// Gets or sets the number of readings of each well.
        /// </summary>
        public uint Iterations { get; set; }
    }
}
