/*
 * Declares async platform hooks that check and request Bluetooth and storage-read permissions.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace EldaDor.PlatformInterfaces
{
    public interface IPermissionHelper
    {
        Task<PermissionStatus> CheckAndRequestBluetoothPermissions();

        Task<bool> CheckAndRequestStorageReadAsync();
    }
}
