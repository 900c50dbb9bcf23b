/*
 * Drives a Bluetooth LE sensor search page: it starts a scan, turns each found device into a list
 * item, and reads data from one tapped sensor or from all flagged ones. Scan results arrive
 * through the DeviceFound and ScanEnded events of a BluetoothEnumeration created for each scan.
 * Read results arrive through ReadFinished of a BluetoothDataReader created for each read.
 * BleDevices holds the raw devices and BleDeviceVms the bound items, matched by Identifier, and
 * ClearBleDevices empties both together. Starting a read or cancelling stops the scan first, and
 * sleep or an NFC read stops the scan and cancels the read.
 */
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using EldaDor.Models;
using EldaDor.Pages.Popup;
using EldaDor.Services;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Items;
using Xamarin.Forms;
using DataModel;
using DataModel.Ble;
using EldaDor.Helpers;

namespace EldaDor.ViewModels.Pages
{
    public class ScanBleViewModel : CommonViewModel
    {
        #region Fields

        /// <summary>
        /// Set at each scan start and set to null once the scan has ended; StopScanning calls stop
        /// on it but leaves it set.
        /// </summary>
        private BluetoothEnumeration _bluetoothEnumerationService;

        private bool _isSearching;

        private BleDeviceSearchViewModel _selectedBleDeviceSearchVm;
        private string _readSensorInfoText;
        private string _scanSensorInfoText;
        /// <summary>
        /// Non-null only while a read runs; IsReadDataActive reports this, and
        /// OnBluetoothReadFinished clears it.
        /// </summary>
        private BluetoothDataReader _dataReader;
        private readonly ISensorDataService _sensorDataService;
        private readonly ITextBuilder _textBuilder;

        #endregion

        #region Constructors

        /// <summary>
        /// Commands are wired once here. ReadMultipleCommand's enabled state is refreshed through
        /// UpdateReadMultiple after the list is cleared or a device is added.
        /// </summary>
        public ScanBleViewModel(ISensorDataService sensorDataService, ITextBuilder textBuilder)
        {
            this.LogInfo();
            _sensorDataService = sensorDataService;
            _textBuilder = textBuilder;
            ReadSensorInfoText = Language.Strings.BleReadSensorInfo;
            BleDevices = new List<BleBelmetecDevice>();
            BleDeviceVms = new System.Collections.ObjectModel.ObservableCollection<BleDeviceSearchViewModel>();
            BleItemTappedCommand = new Command(BleItemTappedExecute);
            BleItemsRefreshCommand = new Command(BleItemsRefreshExecute);
            CancelCommand = new Command(CancelCommandExecute);
            ReadMultipleCommand = new Command(ReadMultipleCommandExecute, ReadMultipleCommandCanExecute);
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Stops scanning and cancels any running read when the app lifetime reports sleep.
        /// </summary>
        protected override void OnLifetimeSleep()
        {
            this.LogInfo();
            CancelBleActivities();
        }

        /// <summary>
        /// Also stops scanning and cancels a running read when an NFC read is reported.
        /// </summary>
        protected override void OnLifetimeNfcRead()
        {
            this.LogInfo();
            CancelBleActivities();
        }

        #endregion Overrides

        #region private methods

        /// <summary>
        /// Works with no scan or read active, because StopScanning null-checks the enumeration
        /// service and the reader is null-checked here.
        /// </summary>
        private void CancelBleActivities()
        {
            StopScanning();
            _dataReader?.CancelRead();
        }

        #endregion private methods

        #region Properties
        /// <summary>
        /// Typed dynamic, so the OnClose call in StopScanning is bound at run time; while Page is
        /// null, StopScanning skips that call.
        /// </summary>
        public dynamic Page { private get; set; }
        public ICommand BleItemTappedCommand { get; }
        public ICommand BleItemsRefreshCommand { get; }
        public Command ReadMultipleCommand { get; }
        public Command CancelCommand { get; }
        public System.Collections.ObjectModel.ObservableCollection<BleDeviceSearchViewModel> BleDeviceVms { get; }
        public BleDeviceSearchViewModel SelectedBleDeviceSearchVm
        {
            get => _selectedBleDeviceSearchVm;
            set => SetProperty(ref _selectedBleDeviceSearchVm, value);
        }

        public bool IsSearching
        {
            get => _isSearching;
            private set => SetProperty(ref _isSearching, value);
        }

        public string ReadSensorInfoText
        {
            get => _readSensorInfoText;
            private set => SetProperty(ref _readSensorInfoText, value);
        }
        public string ScanSensorInfoText
        {
            get => _scanSensorInfoText;
            private set => SetProperty(ref _scanSensorInfoText, value);
        }

        #endregion

        #region internal functions

        private void BleItemsRefreshExecute()
        {
            StartScan();
        }

        /// <summary>
        /// Each call builds a fresh enumeration service and subscribes to it; the list is emptied
        /// first so items from an earlier scan don't remain. MonitorClassMemoryUsage gets only a
        /// weak reference, so monitoring does not keep the service alive.
        /// </summary>
        public void StartScan()
        {
            this.LogInfo();
            ClearBleDevices();

            IsSearching = true;
            ScanSensorInfoText = Language.Strings.BleScanInProgress;

            var bleEnumerationService = new BluetoothEnumeration(AppGlobals.BleSensorTypes);
            MonitorClassMemoryUsage(new WeakReference(bleEnumerationService, true));
            _bluetoothEnumerationService = bleEnumerationService;
            _bluetoothEnumerationService.DeviceFound += OnDeviceFound;
            _bluetoothEnumerationService.ScanEnded += OnScanEnded;
            _bluetoothEnumerationService.BluetoothLeScannerStart();
        }

        /// <summary>
        /// Clears both collections together and refreshes the read-multiple text, button and
        /// command state, since the flag count drops to zero.
        /// </summary>
        public void ClearBleDevices()
        {
            BleDevices.Clear();
            BleDeviceVms.Clear();
            UpdateReadMultiple();
        }

        /// <summary>
        /// BleDevices are matched through the device's own Equals, list items through Identifier.
        /// For a known device, only the stored CustomerText and the item's text, signal strength
        /// and extended data are updated; Update gets no read flag and the list is not re-sorted. A
        /// new device gets its ReadFlag from the sensor data service, using the extended data's
        /// last read time, or null when there is none.
        /// </summary>
        private void AddOrUpdateBleDevice(BleBelmetecDevice bleDevice)
        {
            if (BleDevices.Any(item => item.Equals(bleDevice)))
            {
                this.LogTrace($"AddOrUpdateBleDevice('{bleDevice.CustomerText}') -> update");
                BleBelmetecDevice updateDevice = BleDevices.FirstOrDefault(item => item.Equals(bleDevice));
                if (updateDevice != null)
                {
                    updateDevice.CustomerText = bleDevice.CustomerText;

                }
                BleDeviceVms.FirstOrDefault(item => item.Identifier.Equals(bleDevice.Identifier))?
                    .Update(bleDevice.CustomerText, bleDevice.SignalStrength, bleDevice.ExtendedData);
            }
            else
            {
                this.LogInfo($"AddOrUpdateBleDevice('{bleDevice.CustomerText}') -> add");
                BleDevices.Add(bleDevice);

                bool readFlag = _sensorDataService.IsReadDataRequired(bleDevice.SensorId, bleDevice.ExtendedData?.LastReadTime);
                var vm = new BleDeviceSearchViewModel(bleDevice, bleDevice.ExtendedData, readFlag);
                BleDeviceVms.Add(vm);
                // Sorted by LastReadTimestamp, then by ReadFlag with the arguments swapped, so
                // flagged items come first because true compares greater. The timestamp order
                // survives inside each group only if this Sort keeps equal items in place.
                BleDeviceVms.Sort((device1, device2) => device1.LastReadTimestamp.CompareTo(device2.LastReadTimestamp));
                BleDeviceVms.Sort((device1, device2) => device2.ReadFlag.CompareTo(device1.ReadFlag));
                UpdateReadMultiple();
            }
        }

        /// <summary>
        /// Returns null when no device has the identifier.
        /// </summary>
        private BleBelmetecDevice GetBleDevice(Guid identifier)
        {
            return BleDevices.FirstOrDefault(device => device.Identifier.Equals(identifier));
        }

        // Start/End Scan Handling
        private void CancelCommandExecute()
        {
            StopScanning();
        }

        /// <summary>
        /// These members depend on ReadFlagCount and BleDeviceVms.Count, which raise no change
        /// notifications of their own.
        /// </summary>
        private void UpdateReadMultiple()
        {
            OnPropertyChanged(nameof(ReadMultipleInfoText));
            OnPropertyChanged(nameof(ShowReadMultipleButton));
            ReadMultipleCommand.ChangeCanExecute();
        }

        public bool ShowReadMultipleButton => ReadFlagCount > 0;

        private string IndexOfCount => string.Format(Language.Strings.IndexOfCount, ReadFlagCount, BleDeviceVms.Count);

        /// <summary>
        /// Singular or plural wording depends on the total number of items, not the flagged ones.
        /// With 2 of 5 flagged, IndexOfCount receives 2 and 5 and the plural strings are used; with
        /// 1 of 1, the singular ones.
        /// </summary>
        public string ReadMultipleInfoText => BleDeviceVms.Count <= 1 ?
            IndexOfCount + " " + Language.Strings.MarkedSensor + " " + Language.Strings.MarkedReason :
            IndexOfCount + " " + Language.Strings.MarkedSensors + " " + Language.Strings.MarkedReason;

        private int ReadFlagCount => BleDeviceVms.Count(item => item.ReadFlag);

        private bool ReadMultipleCommandCanExecute()
        {
            return ReadFlagCount > 0;
        }

        /// <summary>
        /// Stops scanning before reading. Flagged items are mapped back to their devices; if the
        /// list is empty the method returns without creating a reader, so IsReadDataActive stays
        /// false.
        /// </summary>
        private void ReadMultipleCommandExecute()
        {
            StopScanning();

            var devices = BleDeviceVms.Where(item => item.ReadFlag).Select(bleDeviceVm => GetBleDevice(bleDeviceVm.Identifier)).ToList();
            if (!devices.Any())
            {
                return;
            }

            var dataReader = new BluetoothDataReader();
            MonitorClassMemoryUsage(new WeakReference(dataReader, true));
            _dataReader = dataReader;
            _dataReader.ReadFinished += OnBluetoothReadFinished;
            // Each device becomes a JobItem of its platform device, sensor ID and sensor type; the
            // Select sequence is passed to StartReadFrom unevaluated.
            _dataReader.StartReadFrom(devices.Select((bleDevice =>
                new JobItem(bleDevice.Device, bleDevice.SensorId, bleDevice.SensorType))), _textBuilder);
        }

        /// <summary>
        /// Builds one log line, adding last read time and events only when extended data exists,
        /// then hands the device to AddOrUpdateBleDevice.
        /// </summary>
        private void OnDeviceFound(BleBelmetecDevice bleDevice)
        {
            string description = $"DeviceFound('{bleDevice.CustomerText}': RSSI={bleDevice.SignalStrength}, ID={bleDevice.Identifier}";
            if (bleDevice.ExtendedData != null)
            {
                description += $", LastRead={bleDevice.ExtendedData.LastReadTime}, Events={bleDevice.ExtendedData.EventsString}";
            }
            description += ")";
            this.LogInfo(description);

            AddOrUpdateBleDevice(bleDevice);
        }

        /// <summary>
        /// Detaches from the finished service so its later events are no longer handled, then
        /// offers a new scan through the info text.
        /// </summary>
        private void OnScanEnded(ScanEndReason reason)
        {
            this.LogInfo($"ScanEnded({reason})");

            CleanupBluetoothEnumerationService();

            IsSearching = false;
            ScanSensorInfoText = Language.Strings.BleScanAgain;
        }

        private void CleanupBluetoothEnumerationService()
        {
            if (_bluetoothEnumerationService == null)
            {
                return;
            }

            _bluetoothEnumerationService.DeviceFound -= OnDeviceFound;
            _bluetoothEnumerationService.ScanEnded -= OnScanEnded;
            _bluetoothEnumerationService = null;
        }

        /// <summary>
        /// Stops the scanner but keeps the service and its handlers, which are released only in
        /// OnScanEnded. Clears the scan text and calls OnClose on the page when one is set.
        /// </summary>
        private void StopScanning()
        {
            this.LogInfo();

            _bluetoothEnumerationService?.BluetoothLeScannerStop();
            IsSearching = false;
            ScanSensorInfoText = string.Empty;

            Page?.OnClose();
        }

        public bool IsReadDataActive => _dataReader != null;

        /// <summary>
        /// Ignores parameters that are not a BleDeviceSearchViewModel and items whose device is no
        /// longer in BleDevices; otherwise stops scanning and reads that single device.
        /// </summary>
        private void BleItemTappedExecute(object item)
        {
            if (!(item is BleDeviceSearchViewModel bleDeviceVm))
            {
                return;
            }

            StopScanning();

            var bleDevice = GetBleDevice(bleDeviceVm.Identifier);
            if (bleDevice == null)
            {
                return;
            }

            var dataReader = new BluetoothDataReader();
            MonitorClassMemoryUsage(new WeakReference(dataReader, true));
            _dataReader = dataReader;
            _dataReader.ReadFinished += OnBluetoothReadFinished;
            _dataReader.StartReadFrom(new List<JobItem>{new JobItem(bleDevice.Device, bleDevice.SensorId, bleDevice.SensorType)}, _textBuilder);
        }

        /// <summary>
        /// A null or empty result shows a generic error. A single item is saved and shown directly,
        /// or reported by its sensor ID. With several items, each successful one is saved without
        /// being shown and failures are collected by ID; the history list opens only if none
        /// failed. For example, three items with one failing for sensor X give the one-sensor
        /// message with X and no history list.
        /// </summary>
        private void OnBluetoothReadFinished(List<JobItem> jobItems)
        {
            if (jobItems == null || jobItems.Count == 0)
            {
                this.LogError("OnBluetoothReadDataFinished() => No results received!");
                AlertMessage.ShowErrorDialog(Language.Strings.NoValidDataReceived);
            }
            else
            {
                switch (jobItems.Count)
                {
                    case 1:
                        {
                            var jobItem = jobItems.First();
                            // Success needs both a successful GATT result and a payload; the model
                            // is built from the payload with the job's sensor type.
                            if (jobItem.GattRxTxReadResult == GattRxTxReadResult.Successful && jobItem.PayloadBytes != null)
                            {
                                var sensorModel = new GlogSensorModel(jobItem.SensorType, jobItem.PayloadBytes, false);
                                this.LogInfo("OnBluetoothReadDataFinished() => saving SensorID=" + sensorModel.SensorId + "...");
                                _sensorDataService.SaveAndShowGlogSensorData(sensorModel, jobItem.PayloadBytes);
                            }
                            else
                            {
                                this.LogWarn($"OnBluetoothReadDataFinished() => no data from sensor [ID={jobItem.SensorId}] received!");
                                AlertMessage.ShowErrorDialog(string.Format(Language.Strings.NoValidDataFromOneSensorReceived, jobItem.SensorId));
                            }
                        }
                        break;
                    default:
                        {
                            var errorIDs = new List<string>();
                            var index = 1;
                            foreach (var jobItem in jobItems)
                            {
                                if (jobItem.GattRxTxReadResult == GattRxTxReadResult.Successful && jobItem.PayloadBytes != null)
                                {
                                    var sensorModel = new GlogSensorModel(jobItem.SensorType, jobItem.PayloadBytes, false);
                                    this.LogInfo($"OnBluetoothReadDataFinished() => [{index}/{jobItems.Count}] saving SensorID={sensorModel.SensorId}...");
                                    _sensorDataService.SaveGlogSensorData(sensorModel, jobItem.PayloadBytes);
                                }
                                else
                                {
                                    this.LogWarn($"OnBluetoothReadDataFinished() => [{index}/{jobItems.Count}] no data from sensor [ID={jobItem.SensorId}] received!");
                                    errorIDs.Add(jobItem.SensorId);
                                }
                                index++;
                            }
                            if (errorIDs.Any())
                            {
                                string ids = string.Join(", ", errorIDs);
                                // One failed ID uses the one-sensor text; more IDs are joined with
                                // commas into the several-sensors text.
                                string message = (errorIDs.Count == 1
                                        ? Language.Strings.NoValidDataFromOneSensorReceived
                                        : Language.Strings.NoValidDataFromSeveralSensorsReceived);
                                AlertMessage.ShowErrorDialog(string.Format(message, ids));
                            }
                            else
                            {
                                _sensorDataService.ShowHistoryList();
                            }
                        }
                        break;
                }
            }
            // The reader is detached and nulled after every outcome, so IsReadDataActive becomes
            // false.
            _dataReader.ReadFinished -= OnBluetoothReadFinished;
            _dataReader = null;
        }

        /// <summary>
        /// Does nothing when the current application is not an App.
        /// </summary>
        private static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            (Application.Current as App)?.MonitorClassMemoryUsage(weakReference);
        }

        /// <summary>
        /// Raw devices behind BleDeviceVms; GetBleDevice looks them up by Identifier to build
        /// JobItems.
        /// </summary>
        private List<BleBelmetecDevice> BleDevices { get; }
        #endregion
    }
}
