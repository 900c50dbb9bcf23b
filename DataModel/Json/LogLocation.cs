/*
 * Holds one logged position, filled by JSON deserialization through its public setters, with text
 * output for listings and value equality. Equality covers time stamp, latitude and longitude only.
 * Altitude, accuracy and address are carried along but play no part in Equals, GetHashCode or the
 * == and != operators, so two fixes at the same time and place are equal even when their addresses
 * differ.
 */
using System;

namespace DataModel.Json
{
    public class LogLocation : IEquatable<LogLocation>
    {
        public DateTime timeStamp { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public double? altitude { get; set; }
        public float? accuracy { get; set; }
        public string address { get; set; }

        public override string ToString()
        {
            // Optional parts appear only when they are set: a null altitude or accuracy and a null
            // or empty address are left out, and every line starts with two spaces and ends with a
            // newline.
            return $"  timeStamp: {timeStamp}, lat./lon.: {latitude}/{longitude}" +
                    (altitude != null ? $", alt.: {altitude}" : "") +
                    (accuracy != null ? $", acc.: {accuracy}" : "") +
                    (!string.IsNullOrEmpty(address) ? $", address:'{address}'\n" : "\n");
        }

        #region IEquatable members

        public override bool Equals(object other)
        {
            // The exact runtime types must match, so an instance of a derived class never equals a
            // LogLocation through this overload.
            return other?.GetType() == GetType() && Equals((LogLocation)other);
        }

        public bool Equals(LogLocation other)
        {
            if ((object)other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return timeStamp.Equals(other.timeStamp)
                   && latitude.Equals(other.latitude)
                   && longitude.Equals(other.longitude);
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
                // Each field folds in as (hash * 397) ^ next and wraps on overflow; with hashes 1
                // and 2 this gives 397 ^ 2 = 399.
                hashCode = (hashCode * 397) ^ latitude.GetHashCode();
                hashCode = (hashCode * 397) ^ longitude.GetHashCode();
                // ReSharper restore NonReadonlyMemberInGetHashCode
                return hashCode;
            }
        }

        public static bool operator ==(LogLocation left, LogLocation right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(LogLocation left, LogLocation right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
