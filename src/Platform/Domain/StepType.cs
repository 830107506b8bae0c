/*
 * Lists the kinds of protocol steps; IsMeasurementStepType treats every kind except PlateIn,
 * PlateOut, Shake, UserInteraction and Dispense as a measurement, so any new kind counts as one
 * unless added to that exclusion.
 */
namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Kinds of protocol steps.
    /// </summary>
    public enum StepType
    {
        PlateIn,
        PlateOut,
        Shake,
        UserInteraction,
        Dispense,
        FluorometricMultiWlMeasurement,
        FluorometricSpectrumMeasurement,
        LuminometricFilterMeasurement,
        LuminometricScanningMeasurement,
        PhotometricMeasurement,
        PhotometricSpectrumMeasurement,
        MicroscopicAbsorbanceMeasurement,
        TRFFilterMeasurement,
        TRFSpectrumMeasurement,
        AlphaFilterMeasurement
    }
}
