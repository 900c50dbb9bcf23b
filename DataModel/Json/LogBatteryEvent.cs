/*
 * Battery log entry carrying a timestamp, a type, a battery reading and a peak reading, filled
 * either by Newtonsoft.Json through the empty constructor or copied from a GlogEventItem. Equality
 * compares all four values, and the hash combines them so equal entries hash alike.
 */
using System;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
	public class LogBatteryEvent : LogBaseEvent,IEquatable<LogBatteryEvent>
    {
        /// <summary>
        /// Parameterless constructor marked for Newtonsoft.Json, which sets the properties after
        /// creating the object.
        /// </summary>
        [JsonConstructor]
        public LogBatteryEvent()
        { }

        public LogBatteryEvent(GlogEventItem eventItem)
        {
            timeStamp = eventItem.Time;
            type = eventItem.Type;
            battery = eventItem.BatteryValue;
            peak = eventItem.BatteryPeakValue;
        }

        public bool Equals(LogBatteryEvent other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return timeStamp.Equals(other.timeStamp) &&
                   type.Equals(other.type) &&
                   battery.Equals(other.battery) &&
                   peak.Equals(other.peak);
        }

        public override string ToString()
        {
            return $"  timeStamp: {timeStamp}, type: {type}, battery: {battery}, peak: {peak}\n";
        }

        public override bool Equals(object other)
        {
            // The exact runtime type must match, so null or a subclass instance gives false before
            // the cast.
            return other?.GetType() == GetType() && Equals((LogBatteryEvent) other);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = timeStamp.GetHashCode();
                hashCode = (hashCode * 397) ^ type.GetHashCode();
                hashCode = (hashCode * 397) ^ battery.GetHashCode();
                // Peak is scaled and truncated, e.g. 3.47 becomes 34, so equal peaks always give
                // the same value.
                hashCode = (hashCode * 397) ^ (int) (peak * 10);
                return hashCode;
            }
        }

        public static bool operator ==(LogBatteryEvent left, LogBatteryEvent right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(LogBatteryEvent left, LogBatteryEvent right)
        {
            return !Equals(left, right);
        }


        public double battery { get; set; }
        public double peak { get; set; }
    }
}
