/*
 * Wraps a climate configuration record behind IConfigClimateExt, built from an existing record,
 * from a GlogClimate, or from separate settings passed to ConfigClimate. When the record is null,
 * the readers substitute fixed fallbacks, and they truncate the range limits to whole numbers. The
 * event methods test logged conditions against those whole-number limits, so the counts depend on
 * the truncation. ConfigurationEquals compares through the same readers, so two null-backed
 * wrappers compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel.Enums;
using DataModel.Glog;

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
        internal static IConfigClimateExt GetClimate(ConfigClimate j03Climate)
        {
            return new ConfigClimateExt(j03Climate);
        }

        internal static IConfigClimateExt GetClimate(GlogClimate glogClimate)
        {
            return new ConfigClimateExt(glogClimate);
        }

        internal static IConfigClimateExt GetClimate(bool temperatureActive, double temperatureRangeLower,
            double temperatureRangeUpper, bool humidityActive, double humidityRangeUpper, int climateLoggingInterval,
            ClimateWriteFlags? writeFlags = null)
        {
            return new ConfigClimateExt(temperatureActive, temperatureRangeLower, temperatureRangeUpper,
                humidityActive, humidityRangeUpper, climateLoggingInterval, writeFlags);
        }

        #region ConfigClimateExt

        private class ConfigClimateExt : IConfigClimateExt
        {
            private readonly ConfigClimate _j03Climate;

            ConfigClimate IConfigClimateExt.Raw => _j03Climate;

            public bool IsValid => _j03Climate != null;

            /// <summary>
            /// Compares the effective values, fallbacks included, rather than the raw records;
            /// other must not be null. Two records whose range limits differ only after the decimal
            /// point compare equal, because the limits are read after truncation.
            /// </summary>
            public bool ConfigurationEquals(IConfigClimateExt other)
            {
                return
                    TemperatureActive == other.TemperatureActive &&
                    TemperatureRangeLower == other.TemperatureRangeLower &&
                    TemperatureRangeUpper == other.TemperatureRangeUpper &&
                    HumidityActive == other.HumidityActive &&
                    HumidityRangeUpper == other.HumidityRangeUpper &&
                    LoggingInterval == other.LoggingInterval &&
                    WriteMask == other.WriteMask;
            }

            internal ConfigClimateExt(ConfigClimate j03Climate)
            {
                _j03Climate = j03Climate;
            }

            internal ConfigClimateExt(GlogClimate glogClimate)
            {
                _j03Climate = new ConfigClimate(glogClimate);
            }

            internal ConfigClimateExt(bool temperatureActive, double temperatureRangeLower,
                double temperatureRangeUpper, bool humidityActive, double humidityRangeUpper,
                int climateLoggingInterval, ClimateWriteFlags? writeFlags)
            {
                _j03Climate = new ConfigClimate(temperatureActive, temperatureRangeLower, temperatureRangeUpper,
                    humidityActive, humidityRangeUpper, climateLoggingInterval, writeFlags);
            }

            public override string ToString()
            {
                return _j03Climate?.ToString();
            }


            public bool TemperatureActive => _j03Climate?.TemperatureActive ?? false;

            /// <summary>
            /// The cast truncates toward zero: a stored 10.7 reads as 10 and -2.5 reads as -2. A
            /// null record gives 10.
            /// </summary>
            public int TemperatureRangeLower => (int)(_j03Climate?.TemperatureRangeLower ?? 10.0);

            public int TemperatureRangeUpper => (int)(_j03Climate?.TemperatureRangeUpper ?? 30.0);

            public bool HumidityActive => _j03Climate?.HumidityActive ?? false;

            public int HumidityRangeUpper => (int)(_j03Climate?.HumidityRangeUpper ?? 75.0);

            public int LoggingInterval => _j03Climate?.LoggingInterval ?? 0;

            /// <summary>
            /// Returns false without enumerating when temperature monitoring is off or the sequence
            /// is null. Otherwise it stops at the first reading strictly outside the truncated
            /// range. With limits 10 and 30, readings of 10 and 30 are inside, while 9.9 and 30.1
            /// are events.
            /// </summary>
            public bool HasTemperatureEvents(IEnumerable<LogEnvironmentalCondition> logEnvironmentalCondition)
            {
                return TemperatureActive && logEnvironmentalCondition != null &&
                       logEnvironmentalCondition.Any(item =>
                           item.temperature < TemperatureRangeLower || item.temperature > TemperatureRangeUpper);
            }

            public int TemperatureEventsCount(IEnumerable<LogEnvironmentalCondition> logEnvironmentalCondition)
            {
                return TemperatureActive && logEnvironmentalCondition != null
                    ? logEnvironmentalCondition.Count(item =>
                        item.temperature < TemperatureRangeLower || item.temperature > TemperatureRangeUpper)
                    : 0;
            }

            /// <summary>
            /// Only the upper humidity limit is checked, and a reading equal to it is not an event.
            /// With a limit of 75, a value of 75 passes and 75.5 counts.
            /// </summary>
            public bool HasHumidityEvents(IEnumerable<LogEnvironmentalCondition> logEnvironmentalCondition)
            {
                return HumidityActive && logEnvironmentalCondition != null &&
                       logEnvironmentalCondition.Any(item => item.humidity > HumidityRangeUpper);
            }

            /// <summary>
            /// Uses the same test as HasHumidityEvents but enumerates the whole sequence. Gives 0
            /// when humidity monitoring is off or the sequence is null.
            /// </summary>
            public int HumidityEventsCount(IEnumerable<LogEnvironmentalCondition> logEnvironmentalCondition)
            {
                return HumidityActive && logEnvironmentalCondition != null
                    ? logEnvironmentalCondition.Count(item => item.humidity > HumidityRangeUpper)
                    : 0;
            }

            public ClimateWriteFlags? WriteMask
            {
                get { return _j03Climate?.WriteMask; }
                set { if (_j03Climate != null) _j03Climate.WriteMask = value; }
            }
        }

        #endregion ConfigClimateExt
    }
}
