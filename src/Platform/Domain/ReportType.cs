namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Report kinds that a host requests and the sections that the report builder makes; each
    /// request kind is the section whose data it fetches.
    /// </summary>
    public enum ReportType
    {
        Preface,
        General,
        ActualMotorPosSteps,
        MeasurementParams,
        Graphics,
        MechanicalElectronicsParams,

        GeneralMeasurementReport = General,
        FactoryCalibrationReport = MeasurementParams,
        DynamicRange = Graphics,
        AlphaScreen = MechanicalElectronicsParams
    }
}
