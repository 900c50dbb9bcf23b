/*
 * Builds display text for sensor readings: key methods add a localized "in <unit>" suffix to a
 * label, and value methods return either the raw number boxed as object or a string formatted with
 * its unit. The flags are opposite in sense, since keys take withUnit and values take withoutUnit,
 * so a unitless listing passes false to keys and true to values. Range and threshold helpers join
 * localized labels with formatted values.
 */
namespace Language {
    public static class ValueUnitConverter
    {
        #region Temperature
        public const string TemperatureValueFormat = "{0:F1} °C";

        public static string TemperatureKey(string key, bool withUnit)
        {
            return withUnit ? key + " " + Strings.In + " °C" : key;
        }

        public static object TemperatureValue(double value, bool withoutUnit)
        {
            // The result is either a boxed double or a string; e.g. 21.46 gives "21.5 °C", with
            // the decimal separator taken from the current culture.
            return withoutUnit ? value : (object)string.Format(TemperatureValueFormat, value);
        }

        public static string TemperatureRange(int rangeLower, int rangeUpper)
        {
            // The int bounds widen to double and get one decimal, so -20 and 60 appear as "-20.0
            // °C" and "60.0 °C".
            return string.Format("{0}: {1} {2} {3}", Strings.TemperatureRange,
                TemperatureValue(rangeLower, false), Strings.To, TemperatureValue(rangeUpper, false));
        }
        #endregion

        #region Shock

        public const string ShockValueFormat = "{0:F2} g";

        public static string ShockUnit(bool withUnit)
        {
            // Unlike the other key methods, this returns only the suffix, with a leading space, or
            // an empty string, for the caller to append.
            return withUnit ? " " + Strings.In + " g" : string.Empty;
        }

        public static object ShockValue(double value, bool withoutUnit)
        {
            return withoutUnit ? value : (object)string.Format(ShockValueFormat, value);
        }
        #endregion

        #region Humidity

        public const string HumidityValueFormat = "{0:F1} %rH";

        public static string HumidityKey(string key, bool withUnit)
        {
            return withUnit ? key + " " + Strings.In + " %rH" : key;
        }


        public static object HumidityValue(double value, bool withoutUnit)
        {
            return withoutUnit ? value : (object)string.Format(HumidityValueFormat, value);
        }

        public static string HumidityThreshold(int rangeUpper)
        {
            return string.Format("{0}: {1}", Strings.HumidityThreshold,
                HumidityValue(rangeUpper, false));
        }
        #endregion

        #region Frequency

        /// <summary>
        /// With no format specifier, 50 prints as "50 Hz" and 49.5 as "49.5 Hz".
        /// </summary>
        private const string FrequencyValueFormat = "{0} Hz";

        public static string FrequencyKey(string key, bool withUnit)
        {
            return withUnit ? key + " " + Strings.In + " Hz" : key;
        }

        public static object FrequencyValue(double value, bool withoutUnit)
        {
            return withoutUnit ? value : (object)string.Format(FrequencyValueFormat, value);
        }
        #endregion

        #region Time
        public static string TimeInHoursKey(string key, bool withUnit)
        {
            return withUnit ? key + " " + Strings.In +" h" : key;
        }

        public static object TimeInIndustrialHoursValue(double value, bool withoutUnit)
        {
            // N2 adds group separators and two decimals, e.g. 1234.5 gives "1,234.50 h" under an
            // English culture.
            return withoutUnit ? value : (object)string.Format("{0:N2} h", value);
        }

        public static object TimeInHoursValue(int value, bool withoutUnit)
        {
            return withoutUnit ? value : (object)string.Format("{0} h", value);
        }

        public static string TimeInMinutesKey(string key, bool withUnit)
        {
            return withUnit ? key + " " + Strings.In+" min" : key;
        }

        public static object TimeInMinutesValue(int value, bool withoutUnit)
        {
            return withoutUnit ? value : (object)string.Format("{0} min", value);
        }
        #endregion

        #region ActivityDuration
        private static string ActivityDurationUnit(int value)
        {
            return value < 24 ? Strings.HourHours : Strings.DayDays;
        }

        public static string ActivityDurationKey(string key, int value, bool withUnit)
        {
            // Zero replaces the key whatever withUnit is.
            if (value == 0)
            {
                return Strings.ActivityEventInterval;
            }

            return withUnit ? key + " "+ Strings.In+" " + ActivityDurationUnit(value) : key;
        }

        public static object ActivityDurationValue(int value, bool withoutUnit)
        {
            if (value == 0)
            {
                // Zero yields the localized Disabled text even when withoutUnit is true, so the
                // raw result is not always a number.
                return Strings.Disabled;
            }

            // Values of 24 or more become whole days by truncating division: 30 gives 1 and 48
            // gives 2, while 23 stays 23 hours.
            int durationInUnit = value >= 24 ? value / 24 : value;
            
            return withoutUnit ? durationInUnit : (object)string.Format("{0} {1}",durationInUnit, ActivityDurationUnit(value));
        }
        #endregion
    }
}
