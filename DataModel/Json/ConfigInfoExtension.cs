/*
 * Derives display text, identifiers and timestamps from a config's info block, each tolerating a
 * null block. Text getters return empty strings rather than null. The three guid getters each
 * parse the same field and give Guid.Empty for a missing or unparsable value. All timestamps share
 * one fallback base from Globals.
 */
using System;

namespace DataModel.Json
{
    public static class ConfigInfoExtension
    {
        /// <summary>
        /// Priority is non-blank customer text, then a label built from the sensor ID, then empty.
        /// For example, customer text of only spaces with sensor ID 123 gives "Sensor ID 123".
        /// </summary>
        public static string Name(this ConfigInfo j01Info) { return j01Info == null ? String.Empty : !String.IsNullOrWhiteSpace(j01Info.customerText) ? j01Info.customerText : j01Info.sensorID == null ? String.Empty : String.Format("Sensor ID {0}", j01Info.sensorID); }
        /// <summary>
        /// Whitespace-only text is turned into an empty string rather than returned as stored.
        /// </summary>
        public static string CustomerText(this ConfigInfo j01Info) { return  j01Info == null ? String.Empty : String.IsNullOrWhiteSpace(j01Info.customerText) ? string.Empty : j01Info.customerText; }
        public static string ProfileName(this ConfigInfo j01Info) { return  j01Info?.profileName ?? string.Empty; }
        public static string SensorId(this ConfigInfo j01Info) { return  j01Info?.sensorID ?? string.Empty; }
        public static int ActivityDuration(this ConfigInfo j01Info) { return  j01Info?.activityDuration ?? 24; }

        public static Guid SystemGuid(this ConfigInfo j01Info)
        {
            Guid guid;
            // The TryParse result is ignored; on failure or null input the out value is
            // Guid.Empty, and that is returned.
            Guid.TryParse(j01Info?.guid, out guid);
             return guid;
        }

        public static string SystemGuidN(this ConfigInfo j01Info)
        {
            Guid guid;
            Guid.TryParse(j01Info?.guid, out guid);
            // Format N gives 32 hex digits without hyphens, which are then upper-cased.
            return guid.ToString("N").ToUpper();
        }

        public static string SystemGuidD(this ConfigInfo j01Info)
        {
            Guid guid;
            Guid.TryParse(j01Info?.guid, out guid);
            // Format D gives the hyphenated lower-case form.
            return guid.ToString("D");
        }

        /// <summary>
        /// A missing timestamp falls back to Globals.BelmetecDateTimeBase, not DateTime.MinValue.
        /// </summary>
        public static DateTime ReadTimestamp(this ConfigInfo j01Info) { return  j01Info?.time                  ?? Globals.BelmetecDateTimeBase; }
        public static DateTime ForcedStartTimestamp(this ConfigInfo j01Info) { return  j01Info?.forcedStartTime ?? Globals.BelmetecDateTimeBase; }
        public static DateTime ForcedStopTimestamp(this ConfigInfo j01Info) { return  j01Info?.forcedStopTime   ?? Globals.BelmetecDateTimeBase; }
    }
}
