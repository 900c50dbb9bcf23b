/*
 * Holds sensor identity and run information as nullable JSON properties with lowercase names:
 * GUID, sensor ID, version and release, clock time, forced start and stop times, activity duration
 * and two texts. The internal constructors either build a new setting from values or copy a
 * GlogInfo or IConfigInfoExt read-back. infoWriteMask records which fields are meant to be
 * written, and ToString lists only the fields that are not null.
 */
using System;
using DataModel.Enums;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class ConfigInfo
    {
        [JsonConstructor]
        public ConfigInfo() { }

        /// <summary>
        /// Sets the seven InfoWriteFlags that match the fields supplied here, so every supplied
        /// field is marked for writing. sensorID, version, release and rtcOffsetCalibration stay
        /// null.
        /// </summary>
        internal ConfigInfo(DateTime time, int activityDuration, DateTime? forcedStartTime, DateTime? forcedStopTime, Guid taskGuid,
            string customerText, string profileName)
        {
            this.time = time;
            this.activityDuration = activityDuration;
            this.forcedStartTime = forcedStartTime;
            this.forcedStopTime = forcedStopTime;
            // The "N" format writes the GUID as 32 hex digits with no hyphens or braces.
            this.guid = taskGuid.ToString("N");
            this.customerText = customerText;
            this.profileName = profileName;
            infoWriteMask = InfoWriteFlags.Time | InfoWriteFlags.ForcedStartTime | InfoWriteFlags.ForcedStopTime | InfoWriteFlags.Guid |
                InfoWriteFlags.CustomerText | InfoWriteFlags.ProfileName | InfoWriteFlags.ActivityDuration;
        }

        /// <summary>
        /// Sets only the activity duration and the profile name and leaves infoWriteMask null, so
        /// this constructor chooses no write flags.
        /// </summary>
        internal ConfigInfo(int activityDuration, string profileName)
        {
            this.activityDuration = activityDuration;
            this.profileName = profileName;
        }

        /// <summary>
        /// The release comes from the firmwareRelease argument rather than from glogSensor. The
        /// ushort widens implicitly into the int? property.
        /// </summary>
        internal ConfigInfo(GlogInfo glogSensor, ushort firmwareRelease)
        {
            rtcOffsetCalibration = glogSensor.RtcOffsetCalibration;
            activityDuration = glogSensor.ActivityDuration;
            customerText = glogSensor.CustomerText;
            forcedStartTime = glogSensor.ForcedStartUtcTime;
            forcedStopTime = glogSensor.ForcedStopUtcTime;
            guid = glogSensor.GuidN;
            profileName = glogSensor.ProfileName;
            sensorID = glogSensor.SensorId;
            time = glogSensor.ActualUtcTime;
            release = firmwareRelease;
            version = glogSensor.VersionString;
            infoWriteMask = glogSensor.InfoWriteMask;
        }

        internal ConfigInfo(IConfigInfoExt configInfoExt, bool supportsRtcOffsetCalibration)
        {
            activityDuration = configInfoExt.ActivityDuration;
            customerText = configInfoExt.CustomerText;
            forcedStartTime = configInfoExt.ForcedStartTimestamp;
            forcedStopTime = configInfoExt.ForcedStopTimestamp;
            guid = configInfoExt.SystemGuidN;
            profileName = configInfoExt.ProfileName;
            sensorID = configInfoExt.SensorId;
            time = configInfoExt.Timestamp;
            // The null-conditional access leaves release and version null when Raw is null,
            // instead of throwing.
            release = configInfoExt.Raw?.release;
            version = configInfoExt.Raw?.version;
            infoWriteMask = configInfoExt.WriteMask;
            // When supportsRtcOffsetCalibration is false, the value is forced to null, which also
            // drops it from the ToString output.
            rtcOffsetCalibration = !supportsRtcOffsetCalibration ? null : configInfoExt.RtcOffsetCalibration;

        }

        /// <summary>
        /// Fields appear in a fixed order, starting with guid, sensorID and version, each as an
        /// indented line. Null references and empty nullables are skipped, so a default instance
        /// yields an empty string.
        /// </summary>
        public override string ToString()
        {
            return
                (guid == null ? "" : "  guid: " + guid + "\n") +
                (sensorID == null ? "" : "  sensorID: " + sensorID + "\n") +
                (version == null ? "" : "  version: " + version + "\n") +
                (!release.HasValue ? "" : $"  release: {release}\n") +
                (!time.HasValue ? "" : $"  time: {time}\n") +
                (!infoWriteMask.HasValue ? "" : $"  infoWriteMask: {infoWriteMask}\n") +
                (!forcedStartTime.HasValue ? "" : $"  forcedStartTime: {forcedStartTime}\n") +
                (!forcedStopTime.HasValue ? "" : $"  forcedStopTime: {forcedStopTime}\n") +
                (!activityDuration.HasValue ? "" : $"  activityDuration: {activityDuration}\n") +
                (!rtcOffsetCalibration.HasValue ? "" : $"  rtcOffsetCalibration: {rtcOffsetCalibration}\n") +
                (customerText == null ? "" : "  customerText: " + customerText + "\n") +
                (profileName == null ? "" : "  profileName: " + profileName + "\n");
        }

        public string guid { get; set; }
        public string sensorID { get; set; }
        public string version { get; set; }
        public int? release { get; set; }
        public DateTime? time { get; set; }
        public InfoWriteFlags? infoWriteMask { get; set; }

        public DateTime? forcedStartTime { get; set; }
        public DateTime? forcedStopTime { get; set; }
        public int? activityDuration { get; set; }
        public int? rtcOffsetCalibration { get; set; }
        public string customerText { get; set; }
        public string profileName { get; set; }
    }
}
