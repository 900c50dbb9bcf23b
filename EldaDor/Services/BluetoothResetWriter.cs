/*
 * Runs a factory reset through the shared base writer: starting the activity sends the
 * factory-reset start command under the base class's cancellation source, and any successful reply
 * ends the write job as a success without reading its payload.
 */
using DataModel.Ble;

using EldaDor.Models;

using Logging;

using Plugin.BLE.Abstractions.Contracts;

namespace EldaDor.Services
{
    /// <summary>
    /// Writer specialized for the factory reset task.
    /// </summary>
    internal class BluetoothResetWriter : BluetoothBaseWriter
    {
        public BluetoothResetWriter(IDevice device, string sensorId)
            : base(device, sensorId)
        {
        }

        protected override void StartActivity()
        {
            BluetoothGattRxTx.WriteFactoryResetStart(TransmitCancellationTokenSource);
        }

        protected override void BleGattRxTxOnSuccess(byte[] readPayloadBytes)
        {
            FinishWriteJob(GattRxTxWriteResult.Success);
        }
    }
}
