/*
 * Location permission checks, and an asynchronous fetch of the current position as
 * GeoLocationData.
 */
using System.Threading.Tasks;
using EldaDor.Models;

namespace EldaDor.Interfaces
{
    public interface IGeoLocationService
    {
        Task<bool> CheckPermissionsAsync();
        Task<bool> HasNeededPermissionAsync();
        Task<GeoLocationData> GetCurrentAsync(bool locationOnly);
    }
}
