namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Reports of the reader. The number of each is the one that requests it ("UDP n") and that heads
    /// its reply lines ("REP n ...").
    /// </summary>
    public enum Reports
    {
        Configuration = 1,
        SavedConfiguration = 2,
        Startup = 3,
        Dispenser = 4,
        ResultScalingFactors = 5,
        PlateMotors = 6,
        LATModuleUserFilter = 7,
        LuminoReport = 8,
        PMTVoltages = 9,
        ActualMotorPosSteps = 10,
        FactoryCalibrationData = 11,
        DynRangeVoltagesLumiSens = 12,
        DynRangeVoltagesEmission = 13,
        BandwidthSelection = 14,
        MeasurementParamsADConverterPosSteps = 15,
        MeasurementParamsADConverterSDmV = 16,
        GratingControls = 17,
        TemperatureADOffsetsLimits = 18,
        HeatingElements = 19,
        DefaultPlateParams = 20,
        ReferencePhotodiodeSpec = 21,
        PMTLinearityCorrectionTables = 22,

        LastSuccessCalibrationPhase = 41,
        SubModuleInformation = 42,
        FlashDarkCorrection = 43,
        AlphaScreenLEDCurrent = 44,
        LastEightADConversions = 45,
        DetectedConfiguration = 46,
        GasControlParameters = 49
    }
}
