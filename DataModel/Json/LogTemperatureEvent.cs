/*
 * Represents one temperature record with a reading and a peak. Json.NET fills it through the
 * parameterless constructor and setters, or it is built from a GlogEventItem. Equals, GetHashCode
 * and the == and != operators all use timeStamp, type, temperature and peak, so the fields that
 * decide equality also decide the hash.
 */
using System;
using Newtonsoft.Json;
using DataModel.Glog;

namespace DataModel.Json
{
    public class LogTemperatureEvent : LogBaseEvent, IEquatable<LogTemperatureEvent>
    {
        public double temperature { get; set; }
        public int peak { get; set; }

        [JsonConstructor]
        public LogTemperatureEvent()
        {
        }

        public LogTemperatureEvent(GlogEventItem eventItem)
        {
            timeStamp = eventItem.Time;
            type = eventItem.Type;
            temperature = eventItem.TemperatureValue;
            // peak is an int taken from PeakValue, and the reading comes from TemperatureValue
            // without any scaling.
            peak = eventItem.PeakValue;
        }

        #region IEquatable members

        public bool Equals(LogTemperatureEvent other)
        {
            if ((object)other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // temperature is compared with double.Equals, so 20.0 and 20.000001 differ and two NaN
            // readings count as equal.
            return timeStamp.Equals(other.timeStamp)
                   && type.Equals(other.type)
                   && temperature.Equals(other.temperature)
                   && peak == other.peak;
        }

        public override string ToString()
        {
            // The two leading spaces and trailing newline match the other log event types, so
            // concatenated events form an indented list.
            return $"  timeStamp: {timeStamp}, type: {type}, temperature: {temperature}, peak: {peak}\n";
        }

        public override bool Equals(object other)
        {
            return other?.GetType() == GetType() && Equals((LogTemperatureEvent)other);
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
                hashCode = (hashCode * 397) ^ temperature.GetHashCode();
                hashCode = (hashCode * 397) ^ peak;
                // ReSharper restore NonReadonlyMemberInGetHashCode
                return hashCode;
            }
        }

        public static bool operator ==(LogTemperatureEvent left, LogTemperatureEvent right)
        {
            // Delegates to object.Equals(left, right), so two null references compare equal and a
            // null against an instance compares unequal.
            return Equals(left, right);
        }

        public static bool operator !=(LogTemperatureEvent left, LogTemperatureEvent right)
        {
            return !Equals(left, right);
        }

        #endregion

    }
}
