/*
 * Represents one shock record with x, y and z readings. Json.NET fills it through the
 * parameterless constructor and setters, or it is built from a GlogEventItem read at the scale
 * index GlogShock.ScaleIndex. VectorSum is a readonly field marked JsonIgnore, so only the
 * GlogEventItem constructor sets it and it stays 0 on deserialized instances. Equality and the
 * hash cover timeStamp, type and the three axis values; VectorSum and orientationImage play no
 * part in either.
 */
using System;
using Newtonsoft.Json;
using DataModel.Glog;

namespace DataModel.Json
{
    public class LogShockEvent : LogBaseEvent, IEquatable<LogShockEvent>
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it is filled only from JSON or by a caller, and
        /// equality leaves it out.
        /// </summary>
        public string orientationImage { get; set; }

        [JsonConstructor]
        public LogShockEvent()
        {
        }

        public LogShockEvent(GlogEventItem eventItem)
        {
            timeStamp = eventItem.Time;
            type = eventItem.Type;
            x = eventItem.GetShockXValue(GlogShock.ScaleIndex);
            y = eventItem.GetShockYValue(GlogShock.ScaleIndex);
            z = eventItem.GetShockZValue(GlogShock.ScaleIndex);
            VectorSum = eventItem.GetShockVectorSum(GlogShock.ScaleIndex);
        }

        #region IEquatable members
        [JsonIgnore]
        public readonly double VectorSum;

        public bool Equals(LogShockEvent other)
        {
            if ((object)other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // double.Equals is used rather than ==, so two NaN readings compare equal and an exact
            // bit-for-bit value match is needed otherwise.
            return timeStamp.Equals(other.timeStamp)
                   && type.Equals(other.type)
                   && x.Equals(other.x)
                   && y.Equals(other.y)
                   && z.Equals(other.z);
        }

        public override string ToString()
        {
            return $"  timeStamp: {timeStamp}, type: {type}, x:{x}, y:{y}, z:{z}, vectorSum:{VectorSum}\n";
        }

        public override bool Equals(object other)
        {
            return other?.GetType() == GetType() && Equals((LogShockEvent)other);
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
                hashCode = (hashCode * 397) ^ x.GetHashCode();
                hashCode = (hashCode * 397) ^ y.GetHashCode();
                hashCode = (hashCode * 397) ^ z.GetHashCode();
                // ReSharper restore NonReadonlyMemberInGetHashCode
                return hashCode;
            }
        }

        public static bool operator ==(LogShockEvent left, LogShockEvent right)
        {
            // object.Equals(left, right) returns true for the same reference or two nulls and
            // false when only one side is null; otherwise it calls the virtual Equals(object), so
            // comparing against null does not reach the field checks.
            return Equals(left, right);
        }

        public static bool operator !=(LogShockEvent left, LogShockEvent right)
        {
            return !Equals(left, right);
        }

        #endregion

    }
}
