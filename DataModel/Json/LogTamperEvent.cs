/*
 * Represents one tamper record with a tamper reading and a peak. Json.NET fills it through the
 * parameterless constructor, or it is built from a GlogEventItem. Equality, the hash and the ==
 * and != operators all use the same four fields: timeStamp, type, tamper and peak.
 */
using System;
using Newtonsoft.Json;
using DataModel.Glog;

namespace DataModel.Json
{
    public class LogTamperEvent : LogBaseEvent, IEquatable<LogTamperEvent>
    {
        public double tamper { get; set; }
        public int peak { get; set; }

        [JsonConstructor]
        public LogTamperEvent()
        {
        }

        public LogTamperEvent(GlogEventItem eventItem)
        {
            timeStamp = eventItem.Time;
            type = eventItem.Type;
            tamper = eventItem.TamperValue;
            // The peak comes from TamperPeakValue, not from the PeakValue that the temperature
            // event reads.
            peak = eventItem.TamperPeakValue;
        }

        #region IEquatable members

        public bool Equals(LogTamperEvent other)
        {
            if ((object)other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Called directly with a derived instance, this overload still compares field by
            // field, while Equals(object) first requires the exact type.
            return timeStamp.Equals(other.timeStamp)
                   && type.Equals(other.type)
                   && tamper.Equals(other.tamper)
                   && peak == other.peak;
        }

        public override string ToString()
        {
            return $"  timeStamp: {timeStamp}, type: {type}, tamper: {tamper}, peak: {peak}\n";
        }

        public override bool Equals(object other)
        {
            return other?.GetType() == GetType() && Equals((LogTamperEvent)other);
        }

        /// <summary>
        /// ReSharpers auto-generated hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // ReSharper disable NonReadonlyMemberInGetHashCode
                int hashCode = timeStamp.GetHashCode();
                hashCode = (hashCode * 397) ^ type.GetHashCode();
                hashCode = (hashCode * 397) ^ tamper.GetHashCode();
                // peak is an int and is folded in directly; for example, a running hash of 5 with
                // peak 3 gives (5 * 397) ^ 3 = 1985 ^ 3 = 1986.
                hashCode = (hashCode * 397) ^ peak;
                // ReSharper restore NonReadonlyMemberInGetHashCode
                return hashCode;
            }
        }

        public static bool operator ==(LogTamperEvent left, LogTamperEvent right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(LogTamperEvent left, LogTamperEvent right)
        {
            return !Equals(left, right);
        }
        #endregion

    }
}
