/*
 * One-line getters over OverallOperations, so callers need no null checks. Values keep the units
 * the internal constructor gave them, with hours for durations.
 */
namespace DataModel.Json
{
    /// <summary>
    /// Null-tolerant accessors for the overall statistics. A missing object gives zeros and
    /// Globals.BelmetecDateTimeBase timestamps.
    /// </summary>
    public static class OverallOperationsExtension
    {
        /// <summary>
        /// The properties are non-nullable, so the fallback fires only for a null object. A present
        /// object with an unset DateTime returns DateTime.MinValue, not the base.
        /// </summary>
        public static System.DateTime StartTimestamp(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallStart                 ?? Globals.BelmetecDateTimeBase; }
        public static System.DateTime StopTimestamp(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallStop                  ?? Globals.BelmetecDateTimeBase; }
        /// <summary>
        /// Already in hours, because the internal constructor converted and rounded it.
        /// </summary>
        public static double OperationDurationInHours(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallOperationDuration   ?? 0.0; }
        /// <summary>
        /// The count stays uint, and the literal 0 converts to it implicitly.
        /// </summary>
        public static uint TotalOperationsCount(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallOperationsCount          ?? 0; }
        public static double AverageDurationInHours(this OverallOperations j07OverallOperations) { return j07OverallOperations?.averageOperationDuration    ?? 0.0; }
        public static double MaxDurationInHours(this OverallOperations j07OverallOperations) { return j07OverallOperations?.maxOperationDuration        ?? 0.0; }
        public static System.DateTime MaxDurationTimestamp(this OverallOperations j07OverallOperations) { return j07OverallOperations?.maxOperationDurationTime ?? Globals.BelmetecDateTimeBase; }
        /// <summary>
        /// Speed values come back as int, 0 when the object is null.
        /// </summary>
        public static int RpmAverage(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallRpmAverage                      ?? 0; }
        public static int RpmPeak(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallRpmPeak                              ?? 0; }
        public static System.DateTime RpmPeakTimestamp(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallRpmPeakTime    ?? Globals.BelmetecDateTimeBase; }
        /// <summary>
        /// In degrees Celsius, the unit ToString prints.
        /// </summary>
        public static double TemperatureAverage(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallTemperatureAverage    ?? 0.0; }
        public static double TemperaturePeak(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallTemperaturePeak            ?? 0.0; }
        public static System.DateTime TemperaturePeakTimestamp(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallTemperaturePeakTime    ?? Globals.BelmetecDateTimeBase; }
        /// <summary>
        /// In percent, as ToString labels it.
        /// </summary>
        public static double HumidityAverage(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallHumidityAverage          ?? 0.0; }
        public static double HumidityPeak(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallHumidityPeak                 ?? 0.0; }
        public static System.DateTime HumidityPeakTimestamp(this OverallOperations j07OverallOperations) { return j07OverallOperations?.overallHumidityPeakTime    ?? Globals.BelmetecDateTimeBase; }
    }
}
