namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Side of the plate that a measurement reads from.
    /// </summary>
    public enum ReadingType
    {
        Top,
        Bottom
    }
}
