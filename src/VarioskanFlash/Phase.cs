namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    /// <summary>
    /// Point of a step's command building: before its commands or after them.
    /// </summary>
    public enum Phase
    {
        Before,
        After
    }
}
