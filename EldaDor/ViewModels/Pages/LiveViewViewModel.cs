/*
 * Shows a live list of nearby BLE sensors with their latest readings. When the page appears and
 * Bluetooth LE is usable with permissions granted, a background monitor and a scan start. Each
 * scan creates a fresh BluetoothEnumeration: its DeviceFound events add or update one row per
 * SensorId in BleDeviceVms, and its ScanEnded event detaches it and clears IsSearching. Every 500
 * ms the monitor sets SignalStrength to 0 on rows not updated for 15 seconds. It runs until the
 * page disappears, which cancels its token and stops the scan.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using EldaDor.Services;
using EldaDor.ViewModels.Items;
using Logging;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Pages
{
    public class LiveViewViewModel : CommonBleViewModel
    {
        /// <summary>
        /// Created by StartLastUpdateMonitoring and read by the monitor loop through its token.
        /// StopLastUpdateMonitoring cancels, disposes and nulls it, so it is null whenever no
        /// monitor was started or the last one was stopped.
        /// </summary>
        private CancellationTokenSource _monitorCancellationTokenSource;
        /// <summary>
        /// Holds the scanner of the scan in progress and is null otherwise.
        /// CleanupBluetoothEnumerationService detaches both handlers before clearing it.
        /// </summary>
        private BluetoothEnumeration _bluetoothEnumerationService;
        private bool _isSearching;

        public ICommand StartSearchCommand { get; }
        public ICommand StopSearchCommand { get; }

        public bool IsSearching
        {
            get => _isSearching;
            set
            {
                SetProperty(ref _isSearching, value);
                // IsNotSearching is computed from the same field, so its change is raised by hand
                // after every set to keep bindings to both properties in step.
                OnPropertyChanged(nameof(IsNotSearching));
            }
        }

        public bool IsNotSearching => !_isSearching;
        public ObservableCollection<BleDeviceLiveViewModel> BleDeviceVms { get; }

        public LiveViewViewModel()
        {
            this.LogInfo("LiveViewViewModel()");
            
            BleDeviceVms = new ObservableCollection<BleDeviceLiveViewModel>();

            StartSearchCommand = new Command(StartSearchCommandExecute);
            StopSearchCommand = new Command(StopSearchCommandExecute);
        }

        private void StartSearchCommandExecute()
        {
            StartScan();
        }

        private void StopSearchCommandExecute()
        {
            StopScanning();
        }

        /// <summary>
        /// Each early return (Bluetooth LE unusable, permission denied) clears IsBusy itself.
        /// Otherwise the background task clears it in its finally block, even when starting the
        /// monitor or the scan throws.
        /// </summary>
        internal async void OnPageAppearing()
        {
            IsBusy = true;

            OnBlePageAppearing();

            if (!CanUseBluetoothLe)
            {
                IsBusy = false;
                return;
            }

            if (!await BluetoothEnumeration.CheckPermissionsAsync())
            {
                IsBusy = false;
                return;
            }

            // The task is not awaited, so this method returns before monitoring and scanning have
            // started.
            Task.Run(() =>
            {
                try
                {
                    StartLastUpdateMonitoring();
                    StartScan();
                }
                catch (Exception exception)
                {
                    this.LogError(exception);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        public void OnPageDisappearing()
        {
            StopLastUpdateMonitoring();
            StopScanning();
        }

        private void StartLastUpdateMonitoring()
        {
            _monitorCancellationTokenSource = new CancellationTokenSource();
            RunLastUpdateMonitorTask(_monitorCancellationTokenSource.Token);
        }

        private void StopLastUpdateMonitoring()
        {
            // The null-conditional calls make a stop without a prior start a no-op, for example
            // when the page disappears after an early return in OnPageAppearing.
            _monitorCancellationTokenSource?.Cancel();
            _monitorCancellationTokenSource?.Dispose();
            _monitorCancellationTokenSource = null;
        }

        /// <summary>
        /// The IsSearching check keeps a second scanner from starting while one is running; the
        /// flag is set before the permission await, so a second quick call stops at it.
        /// </summary>
        private async void StartScan()
        {
            if (IsSearching)
                return;

            this.LogInfo("StartScan()");
            IsSearching = true;

            if (!await BluetoothEnumeration.CheckPermissionsAsync())
            {
                IsSearching = false;
                return;
            }

            // Each scan gets its own scanner. The weak reference lets the app observe its lifetime
            // without keeping it alive after cleanup.
            var bluetoothEnumerationService = new BluetoothEnumeration(AppGlobals.BleSensorTypes);
            MonitorClassMemoryUsage(new WeakReference(bluetoothEnumerationService, true));
            _bluetoothEnumerationService = bluetoothEnumerationService;
            _bluetoothEnumerationService.DeviceFound += OnDeviceFound;
            _bluetoothEnumerationService.ScanEnded += OnScanEnded;
            _bluetoothEnumerationService.BluetoothLeScannerStart(2700);
        }

        private void AddOrUpdateBleDevice(Models.BleBelmetecDevice bleDevice)
        {
            // Rows are matched by SensorId with Equals. A known sensor updates its row in place
            // and a new one is appended, so the list holds at most one row per SensorId; two
            // advertisements from one sensor give one add, then one update.
            var vm = BleDeviceVms.FirstOrDefault(item => item.SensorId.Equals(bleDevice.SensorId));
            if (vm != null)
            {
                this.LogTrace($"AddOrUpdateBleDevice('{bleDevice.CustomerText}') -> update");
                vm.Update(bleDevice.CustomerText, bleDevice.SignalStrength, bleDevice.ExtendedData);
            }
            else
            {
                this.LogInfo($"AddOrUpdateBleDevice('{bleDevice.CustomerText}') -> add");
                var vmNew = new BleDeviceLiveViewModel(bleDevice.SensorId, bleDevice.CustomerText, bleDevice.SignalStrength, bleDevice.ExtendedData);
                BleDeviceVms.Add(vmNew);
            }
        }

        private void OnDeviceFound(Models.BleBelmetecDevice bleDevice)
        {
            // Advertisements without extended data are dropped here, because the log line below
            // reads temperature, humidity and battery level from it.
            if (bleDevice.ExtendedData == null)
                return;

            this.LogInfo($"DeviceFound('{bleDevice.CustomerText}': RSSI={bleDevice.SignalStrength}, " +
                         $"Temperature={bleDevice.ExtendedData.Temperature}°C, Humidity={bleDevice.ExtendedData.Humidity}%rH, " +
                         $"RemainingBatteryLevel={bleDevice.ExtendedData.RemainingBatteryLevelInPercent}%)");
            AddOrUpdateBleDevice(bleDevice);
        }

        /// <summary>
        /// Raised by the scanner when its scan finishes. Detaching it and clearing IsSearching lets
        /// the guard in StartScan pass, so the next start creates a new scanner.
        /// </summary>
        private void OnScanEnded(ScanEndReason reason)
        {
            this.LogInfo($"ScanEnded({reason})");
            CleanupBluetoothEnumerationService();
            IsSearching = false;
        }

        private void CleanupBluetoothEnumerationService()
        {
            // The null check lets StopScanning and OnScanEnded both run, in either order, without
            // error.
            if (_bluetoothEnumerationService == null)
                return;

            _bluetoothEnumerationService.DeviceFound -= OnDeviceFound;
            _bluetoothEnumerationService.ScanEnded -= OnScanEnded;
            _bluetoothEnumerationService = null;
        }

        private void StopScanning()
        {
            this.LogInfo("StopScanning()");
            // Asks the scanner to stop and removes its handlers now, so its late ScanEnded cannot
            // reach the next scan.
            _bluetoothEnumerationService?.BluetoothLeScannerStop();
            CleanupBluetoothEnumerationService();
            IsSearching = false;
        }

        /// <summary>
        /// Every 500 ms, each row whose LastUpdated is earlier than now minus 15 s (UTC) gets
        /// SignalStrength 0. For example, at t = 20 s the cutoff is t = 5 s, so a row last updated
        /// at t = 4 s is zeroed and one from t = 6 s keeps its value.
        /// </summary>
        private async void RunLastUpdateMonitorTask(CancellationToken cancellationToken)
        {
            try
            {
                await Task.Run(async () =>
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        var now = DateTime.UtcNow;
                        var olderThan = now - TimeSpan.FromMilliseconds(15000);

                        // A copy is enumerated off the UI thread, so rows that OnDeviceFound adds
                        // meanwhile cannot break the loop.
                        foreach (var bleDeviceVm in BleDeviceVms.ToList())
                        {
                            if (bleDeviceVm.LastUpdated < olderThan)
                            {
                                bleDeviceVm.SignalStrength = 0;
                            }
                        }

                        try
                        {
                            await Task.Delay(500, cancellationToken);
                        }
                        catch (TaskCanceledException)
                        {
                            // A cancellation during the delay ends the loop here. The outer catch
                            // covers a token that is already cancelled before Task.Run starts the
                            // body.
                            break;
                        }
                    }
                }, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                // Ignore
            }
        }


        /// <summary>
        /// Does nothing when Application.Current is not an App instance.
        /// </summary>
        private static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            if (!(Application.Current is App app))
                return;

            app.MonitorClassMemoryUsage(weakReference);
        }
    }
}
