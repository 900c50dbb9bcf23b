/*
 * Declares a contract to check whether Bluetooth, location and NFC settings can be opened, and to
 * open them asynchronously with a bool result.
 */
using System.Threading.Tasks;

namespace EldaDor.Interfaces
{
    public interface IExternal
    {
        bool CanOpenBluetoothSettings();
        Task<bool> OpenBluetoothSettings();
        bool CanOpenLocationSettings();
        Task<bool> OpenLocationSettings();
        bool CanOpenNfcSettings();
        Task<bool> OpenNfcSettings();
    }
}
