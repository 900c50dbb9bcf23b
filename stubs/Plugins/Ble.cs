// Stands in for Plugin.BLE: an in-memory radio whose peripherals (advertisement and GATT) the phone supplies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.EventArgs
{
    /// <summary>
    /// Models a Bluetooth LE radio entirely in memory. The phone side puts BlePeripheral objects in
    /// range with BleRadio.Add and changes what they advertise. The app reaches them through the
    /// Plugin.BLE interfaces. A scan reports in-range peripherals that pass its filter on worker
    /// threads. Connecting marks a peripheral connected, so its services can be found. App writes
    /// reach the phone through Written, and Notify queues updates that arrive in order as
    /// ValueUpdated while updates are started.
    /// </summary>
    public class BluetoothStateChangedArgs : System.EventArgs
    {
    }

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public ICharacteristic Characteristic { get; }
    }
}

namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// Advertising data types, valued as the Bluetooth assigned numbers.
    /// </summary>
    public enum AdvertisementRecordType
    {
        CompleteLocalName = 0x09,
        ManufacturerSpecificData = 0xFF
    }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AdvertisementRecordType Type { get; }

        public byte[] Data { get; }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        bool IsAvailable { get; }

        bool IsOn { get; }

        IAdapter Adapter { get; }

        event EventHandler<BluetoothStateChangedArgs> StateChanged;
    }

    public interface IAdapter
    {
        int ScanTimeout { get; set; }

        bool IsScanning { get; }

        event EventHandler<DeviceEventArgs> DeviceDiscovered;

        Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null,
            bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);

        Task StopScanningForDevicesAsync();

        Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default);

        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }

        string Name { get; }

        int Rssi { get; }

        IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }

        Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default);
    }

    public interface IService
    {
        Guid Id { get; }

        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        Guid Id { get; }

        byte[] Value { get; }

        bool CanWrite { get; }

        bool CanUpdate { get; }

        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default);

        Task StartUpdatesAsync(CancellationToken cancellationToken = default);

        Task StopUpdatesAsync(CancellationToken cancellationToken = default);
    }
}

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current => BleRadio.Current;
    }

    /// <summary>
    /// The phone's radio: the adapter the app scans and connects with, and the static calls by
    /// which the phone brings peripherals into range and takes them away.
    /// </summary>
    public sealed class BleRadio : IBluetoothLE, IAdapter
    {
        internal static readonly BleRadio Current = new BleRadio();

        private readonly object _gate = new object();
        private readonly List<BlePeripheral> _inRange = new List<BlePeripheral>();
        private CancellationTokenSource _scan;
        private Func<IDevice, bool> _scanFilter;

        private BleRadio()
        {
        }

        public static void Add(BlePeripheral peripheral)
        {
            lock (Current._gate)
            {
                if (!Current._inRange.Contains(peripheral))
                    Current._inRange.Add(peripheral);
            }
            Current.Report(peripheral);
        }

        /// <summary>
        /// The peripheral leaves range; a connection to it is lost.
        /// </summary>
        public static void Remove(BlePeripheral peripheral)
        {
            lock (Current._gate)
            {
                Current._inRange.Remove(peripheral);
            }
            peripheral.SetConnected(false);
        }

        /// <summary>
        /// Both values are fixed at true here, unlike Plugin.BLE, where they follow the device's
        /// actual Bluetooth state.
        /// </summary>
        public bool IsAvailable => true;

        public bool IsOn => true;

        public IAdapter Adapter => this;

        // The phone's radio stays on.
        public event EventHandler<BluetoothStateChangedArgs> StateChanged { add { } remove { } }

        public int ScanTimeout { get; set; } = 10000;

        public bool IsScanning
        {
            get
            {
                lock (_gate)
                {
                    return _scan != null;
                }
            }
        }

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        /// <summary>
        /// Reports each peripheral in range (and again whenever its advertisement changes) until
        /// the scan timeout, a stop or the token ends the scan; completes when the scan ends.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null,
            bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            var scan = new CancellationTokenSource();
            BlePeripheral[] inRange;
            lock (_gate)
            {
                if (_scan != null)
                    return;
                _scan = scan;
                // allowDuplicatesKey is ignored, and the service filter matches the peripheral's
                // GATT services rather than the service UUIDs in its advertisement, as Plugin.BLE
                // does. DeviceDiscovered can also fire more than once for a peripheral during one
                // scan, on each Add or Advertise. Plugin.BLE raises it once per device and reports
                // repeats through DeviceAdvertised.
                _scanFilter = device => (serviceUuids == null || serviceUuids.Length == 0 ||
                                         ((BlePeripheral)device).Services.Any(service => serviceUuids.Contains(service.Id))) &&
                                        (deviceFilter == null || deviceFilter(device));
                inRange = _inRange.ToArray();
            }
            foreach (var peripheral in inRange)
                Report(peripheral);

            using (var scanOrCaller = CancellationTokenSource.CreateLinkedTokenSource(scan.Token, cancellationToken))
            {
                try
                {
                    await Task.Delay(ScanTimeout, scanOrCaller.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }
            lock (_gate)
            {
                if (_scan == scan)
                    _scan = null;
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            lock (_gate)
            {
                _scan?.Cancel();
                _scan = null;
            }
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default)
        {
            return Task.Run(() =>
            {
                var peripheral = (BlePeripheral)device;
                lock (_gate)
                {
                    if (!_inRange.Contains(peripheral))
                        throw new InvalidOperationException($"Device {device.Id} is not in range");
                }
                peripheral.SetConnected(true);
            }, cancellationToken);
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            ((BlePeripheral)device).SetConnected(false);
            return Task.CompletedTask;
        }

        private readonly object _reportGate = new object();

        /// <summary>
        /// Raises DeviceDiscovered on a worker thread while a scan runs and the peripheral passes its filter;
        /// one result at a time, as a scan callback delivers them.
        /// </summary>
        internal void Report(BlePeripheral peripheral)
        {
            Func<IDevice, bool> filter;
            lock (_gate)
            {
                if (_scan == null || !_inRange.Contains(peripheral))
                    return;
                filter = _scanFilter;
            }
            if (filter(peripheral))
            {
                Task.Run(() =>
                {
                    lock (_reportGate)
                    {
                        if (IsScanning)
                            DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = peripheral });
                    }
                });
            }
        }
    }

    /// <summary>
    /// A device the phone puts in range: its advertisement and its GATT services.
    /// </summary>
    public class BlePeripheral : IDevice
    {
        private volatile bool _connected;

        public BlePeripheral(Guid id, string name, params BleService[] services)
        {
            Id = id;
            Name = name;
            Services = services;
            foreach (var characteristic in services.SelectMany(service => service.Characteristics))
                characteristic.Device = this;
        }

        public Guid Id { get; }

        public string Name { get; }

        public int Rssi { get; private set; }

        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; private set; } = new AdvertisementRecord[0];

        internal IReadOnlyList<BleService> Services { get; }

        internal bool IsConnected => _connected;

        /// <summary>
        /// Tells the phone's device that the app connected (true) or the link ended (false).
        /// </summary>
        public event Action<bool> ConnectionChanged;

        /// <summary>
        /// Sets what the peripheral advertises; a running scan reports it again.
        /// </summary>
        public void Advertise(int rssi, params AdvertisementRecord[] records)
        {
            Rssi = rssi;
            AdvertisementRecords = records;
            BleRadio.Current.Report(this);
        }

        internal void SetConnected(bool connected)
        {
            if (_connected == connected)
                return;
            _connected = connected;
            if (!connected)
            {
                // Notification subscriptions end with the link.
                foreach (var characteristic in Services.SelectMany(service => service.Characteristics))
                    characteristic.StopUpdatesAsync();
            }
            ConnectionChanged?.Invoke(connected);
        }

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            // Services are discovered over a connection only.
            return Task.FromResult<IService>(_connected ? Services.FirstOrDefault(service => service.Id == id) : null);
        }
    }

    public class BleService : IService
    {
        public BleService(Guid id, params BleCharacteristic[] characteristics)
        {
            Id = id;
            Characteristics = characteristics;
        }

        public Guid Id { get; }

        internal IReadOnlyList<BleCharacteristic> Characteristics { get; }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            return Task.FromResult<ICharacteristic>(Characteristics.FirstOrDefault(characteristic => characteristic.Id == id));
        }
    }

    /// <summary>
    /// A GATT characteristic: the app's writes reach the phone's device through Written; the
    /// device answers with Notify, which the app receives as ValueUpdated once it started updates.
    /// </summary>
    public class BleCharacteristic : ICharacteristic
    {
        private readonly object _gate = new object();
        private Task _notifications = Task.CompletedTask;
        private volatile bool _updating;

        public BleCharacteristic(Guid id, bool canWrite, bool canUpdate)
        {
            Id = id;
            CanWrite = canWrite;
            CanUpdate = canUpdate;
        }

        internal BlePeripheral Device { get; set; }

        public Guid Id { get; }

        public byte[] Value { get; private set; } = new byte[0];

        public bool CanWrite { get; }

        public bool CanUpdate { get; }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        /// <summary>
        /// The bytes the app wrote, handed to the phone's device on a worker thread.
        /// </summary>
        public event Action<BleCharacteristic, byte[]> Written;

        public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            if (!CanWrite)
                throw new InvalidOperationException("Characteristic does not support write");
            if (!Device.IsConnected)
                return Task.FromResult(false);
            Value = data;
            return Task.Run(() =>
            {
                Written?.Invoke(this, data);
                return true;
            }, cancellationToken);
        }

        public Task StartUpdatesAsync(CancellationToken cancellationToken = default)
        {
            if (!CanUpdate)
                throw new InvalidOperationException("Characteristic does not support update");
            if (!Device.IsConnected)
                throw new InvalidOperationException("Device is not connected");
            _updating = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync(CancellationToken cancellationToken = default)
        {
            _updating = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The phone's device sends a notification; notifications reach the app in order, on a
        /// worker thread, while it is connected and has updates started.
        /// </summary>
        public void Notify(byte[] data)
        {
            lock (_gate)
            {
                _notifications = _notifications.ContinueWith(_ =>
                {
                    if (!_updating || !Device.IsConnected)
                        return;
                    Value = data;
                    ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
                }, TaskScheduler.Default);
            }
        }
    }
}
