namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Rules on step types.
    /// </summary>
    public static class StepTypeExtensions
    {
        /// <summary>
        /// Tells whether steps of the type measure the plate.
        /// </summary>
        /// <param name="stepType">Step type.</param>
        /// <returns><c>true</c> for the measurement step types.</returns>
        public static bool IsMeasurementStepType(this StepType stepType)
        {
            return stepType is not (StepType.PlateIn or StepType.PlateOut or StepType.Shake or StepType.UserInteraction or StepType.Dispense);
        }
    }
}
