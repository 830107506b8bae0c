namespace Brimerel.MIP.Platform.Common
{
    /// <summary>
    /// Common conversions.
    /// </summary>
    public static class CommonHelpers
    {
        /// <summary>
        /// Converts revolutions per minute to hertz.
        /// </summary>
        /// <param name="rpm">Revolutions per minute.</param>
        /// <returns>Revolutions per second.</returns>
        public static double RPMToHz(double rpm)
        {
            return rpm / 60;
        }
    }
}
