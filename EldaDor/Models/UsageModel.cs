/*
 * Wraps a usage record for display, forwarding its identifier, write time and upload flag, and
 * adds a settable flag for an in-progress geolocation search. Equality and location comparison
 * both delegate to the wrapped record's values.
 */
using System;

namespace EldaDor.Models
{
    public class UsageModel : IEquatable<UsageModel>
    {
        public UsageModel(UsageRecord usageRecord)
        {
            BaseRecord = usageRecord;
        }

        public UsageRecord BaseRecord { get; }
        
        public bool Equals(UsageModel other)
        {
            // Delegates to the wrapped record's Equals, passing null when other is null.
            return BaseRecord.Equals(other?.BaseRecord);
        }

        public string                  GuidD             => BaseRecord.GuidD;
        public DateTime                WriteUtcTimestamp => BaseRecord.WriteUtcTimestamp;
        
        public bool IsSearchingGeolocation { get; set; }
        public bool GeoLocationEquals(double latitude, double longitude)
        {
            // Exact double equality on both coordinates, so values differing by rounding do not
            // match.
            return BaseRecord.LocationLatitude.Equals(latitude)
                && BaseRecord.LocationLongitude.Equals(longitude);
        }
        public bool IsUploaded => BaseRecord.IsUploaded;
        
    }
}
