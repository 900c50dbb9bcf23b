/*
 * A maintenance entry for JSON, holding a timestamp and flags. It is copied from a
 * GlogMaintenanceInfo or set by Newtonsoft after the parameterless constructor runs.
 */
using System;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class MaintenanceInfo
    {
        [JsonConstructor]
        public MaintenanceInfo()
        {
        }

        internal MaintenanceInfo(GlogMaintenanceInfo glogMaintenanceInfo)
        {
            this.Timestamp = glogMaintenanceInfo.Timestamp;
            this.Flags = glogMaintenanceInfo.Flags;
        }


        public override string ToString()
        {
            // Indented by two spaces and ending in a newline, like the RPM event string.
            return string.Format("  Maintenance - Timestamp: {0} (Flags: {1})\n", this.Timestamp, this.Flags);
        }

        public DateTime Timestamp { get; set; }
        public MaintenanceFlags Flags { get; set; }
    }
}
