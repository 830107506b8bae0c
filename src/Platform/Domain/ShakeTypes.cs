namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Shaking done while the plate moves.
    /// </summary>
    public enum ShakeTypes
    {
        SHAKE_TYPE_NO_SHAKING = 0
    }
}
