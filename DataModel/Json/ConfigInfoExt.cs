/*
 * Wraps a device info record behind IConfigInfoExt, built from an existing record, from a GlogInfo
 * plus a firmware release, from full task settings, or from just an activity duration and profile
 * name. The readers normalize stored values: text falls back to empty, the guid string is parsed
 * and reformatted, and timestamps pass through GetBelmetecUtcTime. SetUsageData changes the
 * wrapped record in place and marks matching write-mask flags, while the property setters write
 * fields without touching the mask. Firmware-dependent capabilities come from the release number
 * via Globals.
 */
using System;
using DataModel.Enums;
using DataModel.Extension;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    internal static partial class JsonFactory
    {
        internal static IConfigInfoExt GetInfo(ConfigInfo j01Info)
        {
            return new ConfigInfoExt(j01Info);
        }

        internal static IConfigInfoExt GetInfo(GlogInfo glogInfo, ushort firmwareRelease)
        {
            return new ConfigInfoExt(glogInfo, firmwareRelease);
        }

        internal static IConfigInfoExt GetInfo(DateTime time, int activityDuration,
             DateTime? forcedStartTime, DateTime? forcedStopTime, Guid taskGuid, string customerText, string profileName)
        {
            return new ConfigInfoExt(time, activityDuration, forcedStartTime, forcedStopTime, taskGuid, customerText, profileName);
        }

        internal static IConfigInfoExt GetInfo(int activityDuration, string profileName)
        {
            return new ConfigInfoExt(activityDuration, profileName);
        }

        #region ConfigInfoExt

        /// <summary>
        /// Wraps a possibly null info record. A missing record yields empty strings, an activity
        /// duration of 24 and the timestamps that GetBelmetecUtcTime produces for null.
        /// </summary>
        private class ConfigInfoExt : IConfigInfoExt
        {
            private readonly ConfigInfo _j01Info;

            ConfigInfo IConfigInfoExt.Raw => _j01Info;

            public bool IsValid => _j01Info != null;

            /// <summary>
            /// Compares normalized values, so a guid stored in N form and one stored in D form
            /// match through SystemGuidD, and whitespace-only customer texts equal empty ones.
            /// Timestamp, SensorId, firmware release and RTC calibration are left out. other must
            /// not be null.
            /// </summary>
            public bool ConfigurationEquals(IConfigInfoExt other)
            {
                return
                    ActivityDuration == other.ActivityDuration &&
                    ForcedStartTimestamp == other.ForcedStartTimestamp &&
                    ForcedStopTimestamp == other.ForcedStopTimestamp &&
                    SystemGuidD == other.SystemGuidD &&
                    CustomerText == other.CustomerText &&
                    ProfileName == other.ProfileName &&
                    WriteMask == other.WriteMask;
            }

            internal ConfigInfoExt(ConfigInfo j01Info)
            {
                _j01Info = j01Info;
            }

            internal ConfigInfoExt(GlogInfo glogInfo, ushort firmwareRelease)
            {
                _j01Info = new ConfigInfo(glogInfo, firmwareRelease);
            }

            internal ConfigInfoExt(DateTime time, int activityDuration, DateTime? forcedStartTime,
                DateTime? forcedStopTime, Guid taskGuid, string customerText, string profileName)
            {
                _j01Info = new ConfigInfo(time, activityDuration, forcedStartTime, forcedStopTime,
                    taskGuid, customerText, profileName);
            }

            internal ConfigInfoExt(int activityDuration, string profileName)
            {
                _j01Info = new ConfigInfo(activityDuration, profileName);
            }

            public override string ToString()
            {
                return _j01Info?.ToString();
            }

            /// <summary>
            /// Picks the first available label: a non-blank customer text, then "Sensor ID "
            /// followed by the sensor id, then empty. A record with blank text and sensor id 123
            /// gives "Sensor ID 123", while an empty but non-null sensor id gives "Sensor ID " with
            /// a trailing space.
            /// </summary>
            public string ShipmentText
            {
                get
                {
                    if (_j01Info == null)
                        return string.Empty;
                    if (!string.IsNullOrWhiteSpace(_j01Info.customerText))
                        return _j01Info.customerText;
                    if (_j01Info.sensorID == null)
                        return string.Empty;
                    return "Sensor ID " + _j01Info.sensorID;
                }
            }

            public string CustomerText
            {
                get
                {
                    if (_j01Info == null)
                        return string.Empty;
                    if (string.IsNullOrWhiteSpace(_j01Info.customerText))
                        return string.Empty;
                    return _j01Info.customerText;
                }
            }

            public string ProfileName => _j01Info?.profileName ?? string.Empty;

            public string SensorId => _j01Info?.sensorID ?? string.Empty;

            public int ActivityDuration => _j01Info?.activityDuration ?? 24;

            public Guid SystemGuid
            {
                get
                {
                    // TryParse sets the out value to Guid.Empty on failure, so a null record, a
                    // null guid or malformed text all yield Guid.Empty regardless of this
                    // initializer.
                    var systemGuid = Guid.Empty;
                    Guid.TryParse(_j01Info?.guid, out systemGuid);
                    return systemGuid;
                }
            }

            public string SystemGuidN
            {
                get
                {
                    Guid.TryParse(_j01Info?.guid, out Guid systemGuid);
                    // Format "N" gives 32 hex digits without hyphens, upper-cased here, which
                    // matches the form SetUsageData stores. An unparsable guid gives 32 zeros.
                    return systemGuid.ToString("N").ToUpper();
                }
            }

            public string SystemGuidD
            {
                get
                {
                    Guid.TryParse(_j01Info?.guid, out Guid systemGuid);
                    // Format "D" gives the hyphenated lowercase form, which ConfigurationEquals
                    // uses so that differences in stored formatting do not matter.
                    return systemGuid.ToString("D");
                }
            }

            public DateTime Timestamp => (_j01Info?.time).GetBelmetecUtcTime();

            public void UpdateCurrentTimestamp()
            {
                // Only the record's time changes; the write mask is left as it is.
                if (_j01Info != null) _j01Info.time = DateTime.UtcNow;
            }

            /// <summary>
            /// Does nothing without a record. Otherwise it stores the sensor id and customer text,
            /// generates a fresh guid in upper-case N form, and passes the mask through SetFlag for
            /// each of the three fields. Calling it twice replaces the guid again.
            /// </summary>
            public void SetUsageData(string sensorId, string customerText)
            {
                if (_j01Info == null)
                    return;
                _j01Info.sensorID = sensorId;
                _j01Info.infoWriteMask =
                    _j01Info.infoWriteMask.SetFlag(InfoWriteFlags.SensorId);
                _j01Info.customerText = customerText;
                _j01Info.infoWriteMask =
                    _j01Info.infoWriteMask.SetFlag(InfoWriteFlags.CustomerText);
                _j01Info.guid = Guid.NewGuid().ToString("N").ToUpper();
                _j01Info.infoWriteMask =
                    _j01Info.infoWriteMask.SetFlag(InfoWriteFlags.Guid);
            }

            public DateTime ForcedStartTimestamp => (_j01Info?.forcedStartTime).GetBelmetecUtcTime();

            public DateTime ForcedStopTimestamp => (_j01Info?.forcedStopTime).GetBelmetecUtcTime();

            public InfoWriteFlags? WriteMask
            {
                get { return _j01Info?.infoWriteMask; }
                // Setters write the field only when a record exists; otherwise the assignment is
                // lost.
                set { if (_j01Info != null) _j01Info.infoWriteMask = value; }
            }

            public int? FirmwareRelease
            {
                get { return _j01Info?.release; }
                set { if (_j01Info != null) _j01Info.release = value; }
            }

            /// <summary>
            /// A null release counts as unsupported, so both capability checks return false until a
            /// release is known.
            /// </summary>
            public bool SupportsWriteBleFeature =>
                FirmwareRelease.HasValue ? Globals.SupportsWriteBleFeature(FirmwareRelease.Value) : false;

            public bool SupportsEN60721Classification =>
                FirmwareRelease.HasValue ? Globals.SupportsEN60721Classification(FirmwareRelease.Value) : false;

            public int? RtcOffsetCalibration
            {
                get { return _j01Info?.rtcOffsetCalibration; }
                set { if (_j01Info != null) _j01Info.rtcOffsetCalibration = value; }
            }
        }

        #endregion ConfigInfoExt
    }
}
