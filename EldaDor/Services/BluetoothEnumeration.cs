/*
 * Wraps the shared Plugin.BLE adapter for one scan. Start sets the adapter's timeout and runs the
 * scan on a background task, listening for discoveries only while it runs. Each discovery is
 * filtered by parsing its manufacturer-specific data and checking the sensor type against the
 * requested set. The end reason comes from the stop flag and from whether a sensor was reported:
 * Timeout by default, SensorFound or Cancellation after a stop, and Error on an exception.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DataModel;
using DataModel.Ble;
using EldaDor.Models;
using EldaDor.PlatformInterfaces;
using Logging;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Xamarin.Essentials;

namespace EldaDor.Services
{
    /// <summary>
    /// One Bluetooth LE scan for sensors of the given types: each advertisement of such a sensor is
    /// reported by DeviceFound, and ScanEnded tells once why the scan ended.
    /// </summary>
    public class BluetoothEnumeration
    {
        private const int DefaultScanTimeoutMs = 10000;
        private readonly SensorType[] _sensorTypes;
        /// <summary>
        /// Neither flag is ever reset, so a second start after a stop skips scanning and ends at
        /// once.
        /// </summary>
        private bool _stopRequested;
        private bool _sensorFound;

        public BluetoothEnumeration(SensorType[] sensorTypes)
        {
            _sensorTypes = sensorTypes;
        }

        public event Action<BleBelmetecDevice> DeviceFound;

        public event Action<ScanEndReason> ScanEnded;

        public static async Task<bool> CheckPermissionsAsync()
        {
            return await App.GetService<IPermissionHelper>().CheckAndRequestBluetoothPermissions() == PermissionStatus.Granted;
        }

        /// <summary>
        /// Starts the scan in the background; without a timeout it lasts 10 s.
        /// </summary>
        public void BluetoothLeScannerStart(int timeoutMs = default)
        {
            var adapter = CrossBluetoothLE.Current.Adapter;
            // Zero or less, including the default 0, gives 10000 ms; for example, 5000 scans for 5
            // s.
            adapter.ScanTimeout = timeoutMs > 0 ? timeoutMs : DefaultScanTimeoutMs;

            Task.Run(async () =>
            {
                var reason = ScanEndReason.Timeout;
                adapter.DeviceDiscovered += OnDeviceDiscovered;
                try
                {
                    // A stop that came before the task ran skips the scan and reports its reason
                    // at once.
                    if (!_stopRequested)
                    {
                        await adapter.StartScanningForDevicesAsync();
                    }
                    if (_stopRequested)
                    {
                        // Without a stop, a scan that returns keeps Timeout; with a stop, the
                        // found flag decides.
                        reason = _sensorFound ? ScanEndReason.SensorFound : ScanEndReason.Cancellation;
                    }
                }
                catch (Exception e)
                {
                    this.LogError(e);
                    reason = ScanEndReason.Error;
                }
                finally
                {
                    // Unsubscribing in finally stops a later scan on the shared adapter from also
                    // calling this instance's handler.
                    adapter.DeviceDiscovered -= OnDeviceDiscovered;
                }

                // Raised on the background task, not the UI thread, once per start and after
                // unsubscribing.
                ScanEnded?.Invoke(reason);
            });
        }

        /// <summary>
        /// Ends the scan: ScanEnded then tells SensorFound if a sensor was reported, else
        /// Cancellation.
        /// </summary>
        public void BluetoothLeScannerStop()
        {
            _stopRequested = true;
            // The returned task is not awaited; the scan task chooses the reason once its own scan
            // call returns.
            CrossBluetoothLE.Current.Adapter.StopScanningForDevicesAsync();
        }

        private void OnDeviceDiscovered(object sender, DeviceEventArgs e)
        {
            var records = e.Device.AdvertisementRecords;
            var manufacturerData = records.FirstOrDefault(record => record.Type == AdvertisementRecordType.ManufacturerSpecificData)?.Data;
            // TryParse receives null when no manufacturer record exists; that advertisement, or a
            // parsed type not asked for, is ignored.
            if (!ExtendedAdvertisementData.TryParse(manufacturerData, out var sensorId, out var sensorType, out var extendedData) ||
                !_sensorTypes.Contains(sensorType))
            {
                return;
            }

            var nameData = records.FirstOrDefault(record => record.Type == AdvertisementRecordType.CompleteLocalName)?.Data;
            // Prefers the Complete Local Name record, decoded as UTF-8, over the name the device
            // object reports.
            var completeLocalName = nameData == null ? e.Device.Name : Encoding.UTF8.GetString(nameData);

            // Set before the event, so a stop from inside a DeviceFound handler already yields
            // SensorFound.
            _sensorFound = true;
            DeviceFound?.Invoke(new BleBelmetecDevice(e.Device, completeLocalName, sensorId, sensorType, extendedData));
        }
    }
}
