/*
 * Declares platform hooks that open system settings screens for app details, Bluetooth, location
 * and NFC, each paired with a Can check, plus a Bluetooth LE capability query.
 */
namespace EldaDor.PlatformInterfaces
{
    public interface IExternal
    {
        bool CanOpenAppDetailsSettings();

        System.Threading.Tasks.Task<bool> OpenAppDetailsSettings();

        bool CanOpenBluetoothSettings();

        System.Threading.Tasks.Task<bool> OpenBluetoothSettings();

        bool CanUseBluetoothLe();

        bool CanOpenLocationSettings();

        System.Threading.Tasks.Task<bool> OpenLocationSettings();

        bool CanOpenNfcSettings();

        System.Threading.Tasks.Task<bool> OpenNfcSettings();
    }
}
