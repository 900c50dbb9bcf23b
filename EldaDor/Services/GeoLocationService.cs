/*
 * Handles the location-when-in-use permission and reads the device position, optionally adding a
 * short address. Permission checks treat Granted or Restricted as enough. The position read is
 * capped by a ten-second cancellation and runs on the main thread. Once a position exists, address
 * lookup is best effort: no internet, no placemarks or a lookup exception all still return the
 * coordinates with an empty address. Failures to get a position at all return null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Logging;

using EldaDor.Models;

using Xamarin.Essentials;

using Application = Xamarin.Forms.Application;

namespace EldaDor.Services
{
    public class GeoLocationService : Interfaces.IGeoLocationService
    {
        /// <summary>
        /// Upper bound for a single position request; GetCurrentAsync cancels the request once this
        /// many seconds have passed.
        /// </summary>
        private const double TimeoutInSeconds = 10;

        /// <summary>
        /// Returns true at once if permission is already sufficient; otherwise it may show an
        /// explanatory alert, requests permission on the main thread when the status is not
        /// Granted, and judges the final status with NeededPermission.
        /// </summary>
        public async Task<bool> CheckPermissionsAsync()
        {
            try
            {
                if (await HasNeededPermissionAsync())
                {
                    return true;
                }

                // The alert only shows when the platform asks for a rationale and a main page
                // exists; the permission request follows either way.
                if (Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>())
                {
                    var mainPage = Application.Current?.MainPage;

                    if (mainPage != null)
                    {
                        await mainPage.DisplayAlert(Language.Strings.Location, Language.Strings.LocationPermissionMessage, Language.Strings.Ok);
                    }
                }

                // Check current permission state...
                var permissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (permissionStatus != PermissionStatus.Granted)
                {
                    // ...ask for permission!
                    permissionStatus = await MainThread.InvokeOnMainThreadAsync(async () => await Permissions.RequestAsync<Permissions.LocationWhenInUse>());
                }

                return NeededPermission(permissionStatus);
            }
            catch (Exception ex)
            {
                this.LogError(ex);
                return false;
            }
        }

        public async Task<bool> HasNeededPermissionAsync()
        {
            return NeededPermission(await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>());
        }

        /// <summary>
        /// Restricted is accepted as well as Granted, so a limited grant counts as enough for both
        /// permission checks.
        /// </summary>
        private static bool NeededPermission(PermissionStatus permissionStatus)
        {
            return permissionStatus == PermissionStatus.Granted || permissionStatus == PermissionStatus.Restricted;
        }

        /// <summary>
        /// With locationOnly set, the address lookup is skipped and the address is left empty.
        /// </summary>
        public async Task<GeoLocationData> GetCurrentAsync(bool locationOnly)
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Default);
            // The token source is disposed when the method returns, after any pending location
            // call has finished.
            using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(TimeoutInSeconds)))
            {
                try
                {
                    // A null location means no position could be determined; the caller gets null,
                    // the same as for the caught exceptions below.
                    var location = await MainThread.InvokeOnMainThreadAsync(async () => await Geolocation.GetLocationAsync(request, cancellationTokenSource.Token));

                    if (location == null)
                    {
                        this.LogInfo($"GetLocationAsync() -> Geolocation.GetLocationAsync(...) => can't get current position");
                        return null;
                    }

                    this.LogInfo($"GetLocationAsync() => current position is LON={location.Longitude}/LAT={location.Latitude}");

                    if (locationOnly)
                    {
                        return new GeoLocationData(location.Accuracy, location.Altitude, location.Latitude, location.Longitude, string.Empty);
                    }

                    // Address lookup needs full internet access; any other network state returns
                    // the coordinates alone.
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        this.LogInfo($"GetLocationAsync() -> No internet access, getting placemarks is skipped");
                        return new GeoLocationData(location.Accuracy, location.Altitude, location.Latitude, location.Longitude, string.Empty);
                    }

                    // get placemark info... internet connection may fail!
                    try
                    {
                        var placemarks = await Geocoding.GetPlacemarksAsync(location);
                        if (placemarks == null)
                        {
                            this.LogInfo($"GetLocationAsync() -> Geocoding.GetPlacemarksAsync(...) => can't get placemarks");
                            return new GeoLocationData(location.Accuracy, location.Altitude, location.Latitude, location.Longitude, string.Empty);
                        }

                        // An empty placemark list gives a null first item, which ToShortString
                        // turns into an empty string.
                        var address = ToShortString(placemarks.FirstOrDefault());

                        this.LogInfo($"GetLocationAsync() -> Geocoding.GetPlacemarksAsync(...) => address: '{address}'");
                        return new GeoLocationData(location.Accuracy, location.Altitude, location.Latitude, location.Longitude, address);
                    }
                    catch (Exception ex)
                    {
                        // Lookup errors are logged but never lose the position already read.
                        this.LogError(ex);
                        return new GeoLocationData(location.Accuracy, location.Altitude, location.Latitude, location.Longitude, string.Empty);
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // The device cannot provide location at all; logged as info rather than an
                    // error.
                    this.LogInfo($"GetLocationAsync() -> Geolocation.GetLocationAsync(...) => can't get current position (FeatureNotSupportedException: {fnsEx.Message})");
                    return null;
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    // Location services are switched off on the device.
                    this.LogInfo($"GetLocationAsync() -> Geolocation.GetLocationAsync(...) => can't get current position (FeatureNotEnabledException: {fneEx.Message})");
                    return null;
                }
                catch (PermissionException pex)
                {
                    // Permission was not granted; CheckPermissionsAsync is the place where it is
                    // requested.
                    this.LogInfo($"GetLocationAsync() -> Geolocation.GetLocationAsync(...) => can't get current position (PermissionException: {pex.Message})");
                    return null;
                }
                catch (Exception ex)
                {
                    this.LogError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Joins street, city and country code, skipping empty parts, e.g. "Main St",
        /// "Springfield", "US" give "Main St, Springfield, US", and a missing street gives
        /// "Springfield, US". Null or all-empty details give an empty string.
        /// </summary>
        internal static string ToShortString(Placemark details)
        {
            if (details == null)
            {
                return string.Empty;
            }

            var result = string.Empty;
            IList<string> placeFragments = new List<string>();

            // street address
            if (!string.IsNullOrEmpty(details.Thoroughfare))
            {
                placeFragments.Add(details.Thoroughfare);
            }

            // city
            if (!string.IsNullOrEmpty(details.Locality))
            {
                placeFragments.Add(details.Locality);
            }

            // country
            if (!string.IsNullOrEmpty(details.CountryCode))
            {
                placeFragments.Add(details.CountryCode);
            }

            if (placeFragments.Count > 0)
            {
                result = string.Join(", ", placeFragments);
            }

            return result;
        }
    }
}
