namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Dynamic range of a luminometric measurement.
    /// </summary>
    public enum LuminometricDynamicRangeType
    {
        Normal,
        Extended
    }
}
