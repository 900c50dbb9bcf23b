/*
 * An RPM event record for JSON with value equality over its four fields. Newtonsoft fills it
 * through the parameterless constructor, or it is built from a GlogEventItem. Equals, GetHashCode
 * and both operators compare the same fields, so a field added to one must be added to all.
 */
using System;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
    public class LogRpmEvent : LogHtmlBaseEvent, IEquatable<LogRpmEvent> 
    {
        [JsonConstructor]
        public LogRpmEvent() { }
        public LogRpmEvent(GlogEventItem eventItem)
        {
            this.timeStamp = eventItem.Time;
            this.type = eventItem.Type;
            this.rpmAverage = eventItem.RpmAverageValue;
            this.rpmPeak = eventItem.RpmPeakValue;
        }

        public DateTime timeStamp { get; set; }
        public EventType type { get; set; }
        public int rpmAverage { get; set; }
        public int rpmPeak { get; set; }

        public bool Equals(LogRpmEvent other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            return (this.timeStamp.Equals(other.timeStamp))
                && (this.type.Equals(other.type))
                && (this.rpmAverage == other.rpmAverage)
                && (this.rpmPeak == other.rpmPeak)
                ;
        }

        public override string ToString()
        {
            return string.Format("  timeStamp: {0}, type: {1}, rpmAverage: {2}, rpmPeak: {3}\n"
                , this.timeStamp, this.type, this.rpmAverage, this.rpmPeak
            );
        }

        public override bool Equals(object other)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance.
            return !ReferenceEquals(null, other) && (other.GetType() == this.GetType() && this.Equals((LogRpmEvent) other));
        }

        public override int GetHashCode()
        {
            // Mixes the fields with multiplier 397 and XOR; unchecked lets the multiplication wrap
            // on overflow instead of throwing.
            unchecked
            {
                int hashCode = this.timeStamp.GetHashCode();
                hashCode = (hashCode * 397) ^ this.type.GetHashCode();
                hashCode = (hashCode * 397) ^ this.rpmAverage;
                hashCode = (hashCode * 397) ^ this.rpmPeak;
                return hashCode;
            }
        }

        public static bool operator ==(LogRpmEvent left, LogRpmEvent right)
        {
            // Object.Equals handles null on either side, so two nulls are equal and one null is
            // not. Otherwise it defers to Equals(object).
            return Object.Equals(left, right);
        }

        public static bool operator !=(LogRpmEvent left, LogRpmEvent right)
        {
            return !Object.Equals(left, right);
        }
    }
}
