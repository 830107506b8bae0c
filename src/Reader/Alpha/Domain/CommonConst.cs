namespace Brimerel.MIP.Reader.Alpha.Domain
{
    /// <summary>
    /// Constants of the Alpha reader.
    /// </summary>
    public static class CommonConst
    {
        /// <summary>
        /// Apertures of the LAT module, named by the well count of the plate they fit.
        /// </summary>
        public static readonly int[] SupportedApertures = { 24, 96, 384 };
    }
}
