namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Kinds of plate templates.
    /// </summary>
    public enum PlateTemplateType
    {
        Standard,
        HalfArea,
        LowVolume,
        DeepWell
    }
}
