/*
 * Holds the detail samples around one shock: a value, a peak index and three lists of axis
 * samples. Json.NET fills it, or it is built from a GlogEventDetail at the scale index
 * GlogShock.ScaleIndex. Equality compares every field, and the lists are compared element by
 * element in order. GetHashCode mixes the same fields, and ToString prints each list on its own
 * indented line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using CommonExtension;
using DataModel.Glog;

namespace DataModel.Json
{
    public class LogShockEventDetails : IEquatable<LogShockEventDetails>
    {
        /// <summary>
        /// Nullable, so a detail read without a time keeps null; Nullable Equals treats two nulls
        /// as equal, and a null hashes to 0.
        /// </summary>
        public DateTime? timeStamp { get; set; }
        public double value { get; set; }
        /// <summary>
        /// Compared with == and XORed into the hash unchanged, since an int needs no GetHashCode
        /// call.
        /// </summary>
        public int peakIndex { get; set; }
        public List<double> x { get; set; }
        public List<double> y { get; set; }
        public List<double> z { get; set; }

        [JsonConstructor]
        public LogShockEventDetails()
        {
        }

        public LogShockEventDetails(GlogEventDetail eventDetail)
        {
            peakIndex = eventDetail.Index;
            value = eventDetail.Value;
            timeStamp = eventDetail.Time;
            // x, y and z read from JSON may be null; Equals, GetHashCode and ToString all accept
            // null lists.
            x = eventDetail.GetShockXValues(GlogShock.ScaleIndex);
            y = eventDetail.GetShockYValues(GlogShock.ScaleIndex);
            z = eventDetail.GetShockZValues(GlogShock.ScaleIndex);
        }

        #region IEquatable members

        public bool Equals(LogShockEventDetails other)
        {
            if ((object)other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return timeStamp.Equals(other.timeStamp)
                   && value.Equals(other.value)
                   && peakIndex == other.peakIndex
                   && (x == null && other.x == null || (x != null && other.x != null && x.SequenceEqual(other.x)))
                   && (y == null && other.y == null || (y != null && other.y != null && y.SequenceEqual(other.y)))
                   && (z == null && other.z == null || (z != null && other.z != null && z.SequenceEqual(other.z)));
        }

        public override string ToString()
        {
            return $"  time: {timeStamp}, value:{value}, peakIndex: {peakIndex}\n" +
                    $"    x=[" + string.Join("; ", (x ?? new List<double>()).Select(d => $"{d:0.00}").ToList()) + "]\n" +
                    $"    y=[" + string.Join("; ", (y ?? new List<double>()).Select(d => $"{d:0.00}").ToList()) + "]\n" + 
                    $"    z=[" + string.Join("; ", (z ?? new List<double>()).Select(d => $"{d:0.00}").ToList()) + "]\n";
        }

        public override bool Equals(object other)
        {
            return other?.GetType() == GetType() && Equals((LogShockEventDetails)other);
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
                hashCode = (hashCode * 397) ^ value.GetHashCode();
                hashCode = (hashCode * 397) ^ peakIndex;
                // Each list folds in through its sequence hash, or 0 when it is null, using the
                // same multiply-by-397 and XOR step as the scalar fields.
                hashCode = (hashCode * 397) ^ (x?.GetSequenceHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (y?.GetSequenceHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (z?.GetSequenceHashCode() ?? 0);
                // ReSharper restore NonReadonlyMemberInGetHashCode
                return hashCode;
            }
        }

        public static bool operator ==(LogShockEventDetails left, LogShockEventDetails right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(LogShockEventDetails left, LogShockEventDetails right)
        {
            return !Equals(left, right);
        }
        #endregion

    }
}
