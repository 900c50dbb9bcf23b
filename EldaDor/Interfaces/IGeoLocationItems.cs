/*
 * Applies a found geolocation to, or ends the location search for, records named by their guidD
 * strings.
 */
using System.Collections.Generic;
using EldaDor.Models;

namespace EldaDor.Interfaces
{
    public interface IGeoLocationItems
    {
        void UpdateGeoLocation(GeoLocationData geoLocation, List<string> guidDs);
        void ResetSearchingGeolocation(List<string> guidDs);
    }
}
