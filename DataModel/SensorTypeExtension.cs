/*
 * Converts a sensor model between its enum value, a display name, a record-type tag held as a
 * string or as UTF-8 bytes, and the enum name used in JSON. It also reports which features each
 * model supports. The switches and reverse lookups each list the same three models, with one of
 * them acting as the default in every default branch and the JSON fallback. A new model must be
 * added to every switch, lookup and feature flag.
 */
using System;
using System.Text;

namespace DataModel
{
    /// <summary>
    /// Maps each logger model to a display name, a record-type tag and feature flags. Unrecognised
    /// input maps to Unknown in the reverse lookups, except the JSON lookup, which falls back to
    /// BelmetecGlog.
    /// </summary>
    public static class SensorTypeExtension
    {
        private const string BelmetecUserFriendlyString   = "BELMETEC G-Log";
        private const string BelmetecRecordTypeAsString   = "belmetec.de:logger:g-log";
        private const string Belmetec2UserFriendlyString  = "BELMETEC G-Log 2";
        private const string Belmetec2RecordTypeAsString = "belmetec.de:logv02:glog2";
        private const string ZalnefenUserFriendlyString    = "ZALNEFEN ROlog";
        private const string ZalnefenRecordTypeAsString    = "zalnefen.de:logv02:rolog";

        /// <summary>
        /// Each access encodes the constant again, so every caller gets its own array and changing
        /// it affects no other caller.
        /// </summary>
        private static byte[] BelmetecRecordTypeAsByteArray { get { return Encoding.UTF8.GetBytes(BelmetecRecordTypeAsString); } }
        private static byte[] Belmetec2RecordTypeAsByteArray { get { return Encoding.UTF8.GetBytes(Belmetec2RecordTypeAsString); } }
        private static byte[] ZalnefenRecordTypeAsByteArray { get { return Encoding.UTF8.GetBytes(ZalnefenRecordTypeAsString); } }

        public static string UserFriendlyString(this SensorType sensorType)
        {
            switch (sensorType)
            {
                case SensorType.ZalnefenRolog:
                    return ZalnefenUserFriendlyString;
                case SensorType.BelmetecGlog2:
                    return Belmetec2UserFriendlyString;
                case SensorType.BelmetecGlog:
                    return BelmetecUserFriendlyString;
                default:
                    // Unknown or unlisted values get an empty name, which the reverse lookup maps
                    // back to Unknown.
                    return String.Empty;
            }
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so "belmetec g-log" yields Unknown. A null
        /// receiver throws a NullReferenceException.
        /// </summary>
        public static SensorType GetSensorTypeFromUserFriendlyString(this string userFriendlyString)
        {
            if (userFriendlyString.Equals(BelmetecUserFriendlyString))
            {
                return SensorType.BelmetecGlog;
            }
            if (userFriendlyString.Equals(Belmetec2UserFriendlyString))
            {
                return SensorType.BelmetecGlog2;
            }
            if (userFriendlyString.Equals(ZalnefenUserFriendlyString))
            {
                return SensorType.ZalnefenRolog;
            }

            return SensorType.Unknown;
        }

        public static string GetRecordTypeAsString(this SensorType sensorType)
        {
            switch (sensorType)
            {
                case SensorType.ZalnefenRolog:
                    return ZalnefenRecordTypeAsString;
                case SensorType.BelmetecGlog2:
                    return Belmetec2RecordTypeAsString;
                // Anything unlisted, Unknown included, gets the default model's tag. Unknown
                // therefore converts to a tag and back into the default model, not into Unknown.
                default:
                    return BelmetecRecordTypeAsString;
            }
        }

        public static byte[] GetRecordTypeAsByteArray(this SensorType sensorType)
        {
            switch (sensorType)
            {
                case SensorType.ZalnefenRolog:
                    return ZalnefenRecordTypeAsByteArray;
                case SensorType.BelmetecGlog2:
                    return Belmetec2RecordTypeAsByteArray;
                // Same mapping as the string form, so both encodings agree for every input.
                default:
                    return BelmetecRecordTypeAsByteArray;
            }
        }

        public static SensorType GetSensorTypeFromRecordTypeString(this string recordTypeAsString)
        {
            // Like the display-name lookup, matching is exact and case-sensitive, and a null
            // string throws.
            if (recordTypeAsString.Equals(BelmetecRecordTypeAsString))
            {
                return SensorType.BelmetecGlog;
            }
            if (recordTypeAsString.Equals(Belmetec2RecordTypeAsString))
            {
                return SensorType.BelmetecGlog2;
            }
            if (recordTypeAsString.Equals(ZalnefenRecordTypeAsString))
            {
                return SensorType.ZalnefenRolog;
            }

            return SensorType.Unknown;
        }

        public static SensorType GetSensorTypeFromJsonString(this string jsonString)
        {
            SensorType parsedSensorType;
            // The TryParse result is ignored. It is case-sensitive, accepts numeric text, and sets
            // the default enum value on failure; only a result equal to Unknown is redirected.
            Enum.TryParse(jsonString, out parsedSensorType);

            // Text naming Unknown itself is redirected to the default model too.
            if (parsedSensorType == SensorType.Unknown)
            {
                return SensorType.BelmetecGlog;
            }

            return parsedSensorType;
        }

        /// <summary>
        /// Only the default model has this flag; the other two listed models get the climate, BLE
        /// and extended-config flags instead.
        /// </summary>
        public static bool SupportsTemperatureFeature(this SensorType sensorType)
        {
            return sensorType == SensorType.BelmetecGlog;
        }

        public static bool HasExtendedConfigData(this SensorType sensorType)
        {
            return sensorType == SensorType.BelmetecGlog2 ||
                   sensorType == SensorType.ZalnefenRolog;
        }

        public static bool SupportsClimateFeature(this SensorType sensorType)
        {
            return sensorType == SensorType.BelmetecGlog2 ||
                   sensorType == SensorType.ZalnefenRolog;
        }

        public static bool SupportsBleFeature(this SensorType sensorType)
        {
            return sensorType == SensorType.BelmetecGlog2 ||
                   sensorType == SensorType.ZalnefenRolog;
        }

        /// <summary>
        /// Only the model that each switch lists first reports operational data.
        /// </summary>
        public static bool SupportsOperationalDataFeature(this SensorType sensorType)
        {
            return sensorType == SensorType.ZalnefenRolog;
        }
    }
}
