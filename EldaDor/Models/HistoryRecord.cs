/*
 * Represents one sensor reading as a record stored in SQLite, with event flags, shipment and
 * sensor identity, PIN values and device location. SetGeoLocation copies a location into the flat
 * Location fields, and WithCloudConnection tells whether a cloud customer is assigned. Equality
 * and hashing depend only on GuidD, while sorting depends only on ReadUtcTimestamp.
 */
using System;
using DataModel;
using EldaDor.Interfaces;
using Newtonsoft.Json;
using SQLite;

namespace EldaDor.Models
{
    public class HistoryRecord : ICloudUploadData, IComparable<HistoryRecord>, IEquatable<HistoryRecord>
    {
        #region Backing Members

        /// <summary>
        /// GuidD is both the SQLite primary key and the only value used by Equals and GetHashCode.
        /// </summary>
        [PrimaryKey]
        public string GuidD { get; set; }
        public bool HasShockEvents { get; set; }
        public bool HasTemperatureEvents { get; set; }
        public string Shipment { get; set; }
        public string LocationAddress { get; set; } = string.Empty;
        public DateTime ReadUtcTimestamp { get; set; }
        public bool IsSent { get; set; }
        public bool IsUploaded { get; set; }
        public float LocationAccuracy { get; set; }
        public double LocationAltitude { get; set; }
        public double LocationLatitude { get; set; }
        public double LocationLongitude { get; set; }
        public PositioningStatus LocationStatus { get; set; }
        public bool HasRotationalSpeedEvents { get; set; }
        public SensorType SensorType { get; set; }
        public bool HasHumidityEvents { get; set; }
        public string EnteredPin { get; set; } = string.Empty;
        public string DisplayPin { get; set; } = string.Empty;
        public string SensorId { get; set; }
        public string CloudCustomerId { get; set; } = string.Empty;
        public bool HasShockDetails { get; set; }
        #endregion

        #region IHistoryRecord

        /// <summary>
        /// A null location returns early, so the current Location fields keep their values;
        /// otherwise five fields are overwritten together.
        /// </summary>
        public void SetGeoLocation(GeoLocationData location)
        {
            if (location == null) return;
            LocationAccuracy = location.Accuracy;
            LocationAltitude = location.Altitude;
            LocationLatitude = location.Latitude;
            LocationLongitude = location.Longitude;
            LocationAddress = location.Address;
        }

        /// <summary>
        /// CloudCustomerId starts as an empty string, so a new record returns false until an id is
        /// assigned.
        /// </summary>
        public bool WithCloudConnection()
        {
            return !string.IsNullOrEmpty(CloudCustomerId);
        }

        /// <summary>
        /// Compares read time of history records
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(HistoryRecord other)
        {
            // Records are ordered by read time only, so two records with equal timestamps compare
            // as 0 even when their GuidD values differ and Equals returns false.
            if (ReadUtcTimestamp != other.ReadUtcTimestamp)
            {
                return this.ReadUtcTimestamp.CompareTo(other.ReadUtcTimestamp);
            }

            return 0;
        }

        public override string ToString()
        {
            return
                $"[HistoryRecord:{GuidD}, IsUploaded={IsUploaded}, Location=LAT:{LocationLatitude:f6}|LON:{LocationLongitude:f6}, Address='{LocationAddress}']";
        }

        #endregion

        #region IEquatable

        public bool Equals(HistoryRecord other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return string.Equals(GuidD, other.GuidD);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact runtime type must match, so an instance of a subclass is never equal to a
            // plain HistoryRecord.
            if (obj.GetType() != this.GetType())
                return false;

            return Equals((HistoryRecord)obj);
        }

        public override int GetHashCode()
        {
            // A null GuidD hashes to 0, which matches Equals treating two null ids as equal.
            return GuidD?.GetHashCode() ?? 0;
        }

        #endregion
        /// <summary>
        /// Unknown = 0 is the only member, and it is the default value of LocationStatus.
        /// </summary>
        public enum PositioningStatus
        {
            Unknown = 0,
        }
    }
}
