namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// A kinetic loop that the instrument runs: the steps inside it are repeated.
    /// </summary>
    public interface IKineticLoopStep
    {
        /// <summary>
        /// Gets the number of repetitions.
        /// </summary>
        uint Iterations { get; }
    }
}
