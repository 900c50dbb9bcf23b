/*
 * Holds one sensor reading as a SQLite row: the sensor type and Base64 payload, a write timestamp,
 * an upload flag, optional coordinates and a customer id. Identity rests only on GuidD, so
 * equality and hashing ignore every other field.
 */
using System;
using EldaDor.Interfaces;
using DataModel;
using SQLite;
using System.Diagnostics.CodeAnalysis;

namespace EldaDor.Models
{
    public class UsageRecord : ICloudUploadData, IEquatable<UsageRecord>
    {
        [PrimaryKey]
        public string GuidD { get; set; }
        public DateTime WriteUtcTimestamp { get; set; }
        public bool IsUploaded { get; set; }

        public SensorType SensorType { get; set; }
        public string Base64Payload { get; set; }

        public float LocationAccuracy { get; set; }
        public double LocationAltitude { get; set; }
        public double LocationLatitude { get; set; }
        public double LocationLongitude { get; set; }
        public string CloudCustomerId { get; set; } = string.Empty;

        public void SetGeoLocation(GeoLocationData location)
        {
            // A null location leaves the current coordinates as they are, which stay zero if never
            // set.
            if (location == null)
            {
                return;
            }

            LocationAccuracy = location.Accuracy;
            LocationAltitude = location.Altitude;
            LocationLatitude = location.Latitude;
            LocationLongitude = location.Longitude;
        }

        public override string ToString()
        {
            // The f6 format rounds coordinates to six decimals, so 48.1371239 prints as 48.137124.
            return $"[UsageRecord:{GuidD}, IsUploaded={IsUploaded}, Location=LAT:{LocationLatitude:f6}|LON:{LocationLongitude:f6}]";
        }

        public bool Equals(UsageRecord other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Only GuidD is compared, and two records whose GuidD are both null count as equal.
            return string.Equals(GuidD, other.GuidD);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact type check means an instance of a subclass never equals a base instance
            // here.
            if (obj.GetType() != GetType())
                return false;

            return Equals((UsageRecord)obj);
        }

        /// <summary>
        /// A null GuidD hashes to 0, which matches null-equals-null in Equals.
        /// </summary>
        public override int GetHashCode() => GuidD?.GetHashCode() ?? 0;
    }
}
