// Stands in for Xamarin.Essentials Geolocation, Geocoding, Location and Placemark: the phone's GPS position.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Default
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public double? Accuracy { get; set; }
    }

    public class Placemark
    {
        public string Thoroughfare { get; set; }

        public string Locality { get; set; }

        public string CountryCode { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>The position the phone's GPS has; null while it has no fix.</summary>
        public static Location Position { get; set; }

        /// <summary>Waits for a fix until the token is cancelled.</summary>
        public static async Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
                throw new PermissionException("LocationWhenInUse permission was not granted.");

            Location position;
            while ((position = Position) == null)
                await Task.Delay(100, cancelToken);

            return new Location(position.Latitude, position.Longitude) { Altitude = position.Altitude, Accuracy = position.Accuracy };
        }
    }

    public static class Geocoding
    {
        /// <summary>The phone has no geocoding service: a position gives no placemark.</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location) =>
            Task.FromResult(Enumerable.Empty<Placemark>());
    }
}
