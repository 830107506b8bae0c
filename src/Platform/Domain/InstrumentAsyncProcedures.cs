namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Procedures of several commands that the instrument runs for the host.
    /// </summary>
    public enum InstrumentAsyncProcedures
    {
        DefineLuminometricFilters,
        GasControlParameterUpdate,
        LATModuleCalibration,
        ReadReports
    }
}
