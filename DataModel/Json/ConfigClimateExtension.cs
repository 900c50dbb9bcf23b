/*
 * Reads climate settings without failing on a null config and checks logged readings against them.
 * Limit getters fall back to 10, 30 and 75 and cast to int. The two event checks reuse these
 * getters. A missing or inactive config therefore never reports events, and the log collection is
 * only touched once the active flag is set.
 */
using System.Collections.Generic;
using System.Linq;

namespace DataModel.Json
{
    public static class ConfigClimateExtension
    {
        public static bool TemperatureActive(this ConfigClimate j03Climate) { return j03Climate != null && j03Climate.TemperatureActive; }
        /// <summary>
        /// If the stored limit has a fraction, the cast drops it, e.g. 12.7 becomes 12.
        /// </summary>
        public static int TemperatureRangeLower(this ConfigClimate j03Climate) { return  (int) (j03Climate?.TemperatureRangeLower ?? 10); }
        public static int TemperatureRangeUpper(this ConfigClimate j03Climate) { return (int)(j03Climate?.TemperatureRangeUpper ?? 30); }

        public static bool HumidityActive(this ConfigClimate j03Climate) { return j03Climate != null && j03Climate.HumidityActive; }
        public static int HumidityRangeUpper(this ConfigClimate j03Climate) { return (int) (j03Climate?.HumidityRangeUpper ?? 75); }

        public static int LoggingInterval(this ConfigClimate j03Climate) { return j03Climate?.LoggingInterval ?? 0; }

        public static bool HasTemperatureEvents(this ConfigClimate j03Climate, IReadOnlyCollection<LogEnvironmentalCondition> logEnvironmentalCondition)
        {
            // Limits are exclusive: with the range 10 to 30, a reading of 9.5 or 30.5 counts, but
            // 30 does not. The collection must not be null once the feature is active.
            return j03Climate.TemperatureActive() && 
                   logEnvironmentalCondition.Count != 0 && 
                   logEnvironmentalCondition.Any(item => item.temperature < j03Climate.TemperatureRangeLower() || 
                                                         item.temperature > j03Climate.TemperatureRangeUpper());
        }

        public static bool HasHumidityEvents(this ConfigClimate j03Climate, IReadOnlyCollection<LogEnvironmentalCondition> logEnvironmentalCondition)
        {
            // Only the upper limit is checked. With the default 75, a reading of 75 is no event
            // but 75.1 is.
            return j03Climate.HumidityActive() && 
                   logEnvironmentalCondition.Count != 0 && 
                   logEnvironmentalCondition.Any(item => item.humidity > j03Climate.HumidityRangeUpper());
        }
    }
}
