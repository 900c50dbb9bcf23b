/*
 * Drives one BLE device's GATT session through Plugin.BLE's adapter. ConnectAsync connects, looks
 * up the service and its two characteristics, checks that they can be written to and can send
 * updates, and subscribes to notifications; each step that fails returns its own
 * GattRxTxReadResult. The characteristics it stores are shared with WriteAsync, which needs a
 * successful ConnectAsync first and otherwise returns false. DisconnectAsync unsubscribes,
 * disconnects and clears them. Each notification's value is passed on through DataReceived.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DataModel.Ble;
using Logging;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace EldaDor.Services
{
    /// <summary>
    /// The GATT link to one sensor over Plugin.BLE: connect, find the service and its write and
    /// notify characteristics, write, receive notifications, disconnect.
    /// </summary>
    public class BluetoothGattRxTx : IGattRxTxTransport
    {
        private readonly IDevice _device;
        private ICharacteristic _writeCharacteristic;
        private ICharacteristic _notifyCharacteristic;

        public BluetoothGattRxTx(IDevice device)
        {
            _device = device;
        }

        public event Action<byte[]> DataReceived;

        public async Task<GattRxTxReadResult> ConnectAsync(Guid serviceId, Guid writeCharacteristicId, Guid notifyCharacteristicId, CancellationToken cancellationToken)
        {
            try
            {
                await CrossBluetoothLE.Current.Adapter.ConnectToDeviceAsync(_device, cancellationToken: cancellationToken);
            }
            catch (Exception e)
            {
                this.LogWarn($"ConnectAsync() -> {e.Message}");
                // A failed connect is reported as cancellation only when the token was cancelled;
                // any other exception gives CannotConnectDevice.
                return cancellationToken.IsCancellationRequested ? GattRxTxReadResult.CancellationRequested : GattRxTxReadResult.CannotConnectDevice;
            }

            var service = await _device.GetServiceAsync(serviceId, cancellationToken);
            if (service == null)
            {
                return GattRxTxReadResult.NotFoundExpectedService;
            }

            // Both fields are set before the checks below, so after a later failed check they can
            // still hold characteristics even though the result is not Successful.
            _writeCharacteristic = await service.GetCharacteristicAsync(writeCharacteristicId);
            _notifyCharacteristic = await service.GetCharacteristicAsync(notifyCharacteristicId);
            if (_writeCharacteristic == null || _notifyCharacteristic == null)
            {
                return GattRxTxReadResult.NotFoundExpectedCharacteristics;
            }
            // Each characteristic must allow its role: writing for one, and updates (notify or
            // indicate) for the other, which StartUpdatesAsync needs.
            if (!_writeCharacteristic.CanWrite || !_notifyCharacteristic.CanUpdate)
            {
                return GattRxTxReadResult.FoundCharacteristicsButNotReadableFlag;
            }

            try
            {
                // The handler is attached before StartUpdatesAsync, so values that arrive as soon
                // as updates start already reach DataReceived.
                _notifyCharacteristic.ValueUpdated += OnValueUpdated;
                await _notifyCharacteristic.StartUpdatesAsync(cancellationToken);
            }
            catch (Exception e)
            {
                this.LogWarn($"ConnectAsync() -> {e.Message}");
                return GattRxTxReadResult.CanNotStartReceivingData;
            }

            return GattRxTxReadResult.Successful;
        }

        public async Task<bool> WriteAsync(byte[] data)
        {
            try
            {
                // Returns false without writing when no write characteristic is stored, whether
                // ConnectAsync never got that far or DisconnectAsync cleared it; a thrown
                // exception also gives false.
                return _writeCharacteristic != null && await _writeCharacteristic.WriteAsync(data);
            }
            catch (Exception e)
            {
                this.LogWarn($"WriteAsync() -> {e.Message}");
                return false;
            }
        }

        public async Task DisconnectAsync()
        {
            try
            {
                // Notifications are stopped only when a connect got as far as storing the notify
                // characteristic; the device is disconnected either way.
                if (_notifyCharacteristic != null)
                {
                    _notifyCharacteristic.ValueUpdated -= OnValueUpdated;
                    await _notifyCharacteristic.StopUpdatesAsync();
                }
                await CrossBluetoothLE.Current.Adapter.DisconnectDeviceAsync(_device);
            }
            catch (Exception e)
            {
                this.LogWarn($"DisconnectAsync() -> {e.Message}");
            }
            finally
            {
                // Cleared even when disconnecting throws, so WriteAsync returns false until the
                // next ConnectAsync.
                _writeCharacteristic = null;
                _notifyCharacteristic = null;
            }
        }

        private void OnValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Subscribers get the characteristic's Value array as it stands when the update event
            // is handled.
            DataReceived?.Invoke(e.Characteristic.Value);
        }
    }
}
