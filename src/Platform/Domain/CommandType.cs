namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Types of the commands that the reader accepts and of the replies it sends.
    /// </summary>
    public enum CommandType
    {
        // Connection and configuration
        Version,
        SetDateTime,
        ErrorAcknowledge,
        StatusReporting,
        UserDefinedParameter,
        GetUserDefinedParameters,
        SaveUserDefinedParameter,
        Report,
        LATModuleParameterConfigUser,
        LuminoModuleCalibration,

        // Incubator and gas control
        SetTemperature,
        StopTemperatureMonitoring,
        GasControl,

        // Plate handling
        PlateIn,
        PlateOut,
        PlateMoveParameters,
        Shake,
        StopShake,

        // Protocol steps
        DefinePlate,
        MeasurePoints,
        MeasurementMethod,
        MeasurementParameters,
        SettleDelay,
        AutoCalibrate,
        AutoPrime,
        DispenserParameters,
        LuminoModuleFilters,
        TRFTimings,
        ExtendedDynamicRange,
        PMTVoltage,
        Measure,
        MeasureMTP,
        AutoMeasure,
        Dispense,
        CheckErrors,
        Wavelengths,
        Spectrum,
        UserInteraction
    }
}
