/*
 * Holds one BLE read job. The device, sensor id and sensor type are fixed at construction, while
 * the read result starts as Failed and the payload as null until set.
 */
using DataModel.Ble;
using Plugin.BLE.Abstractions.Contracts;

namespace EldaDor.Services
{
    internal class JobItem
    {
        internal JobItem(IDevice device, string sensorId, DataModel.SensorType sensorType)
        {
            Device = device;
            SensorId = sensorId;
            SensorType = sensorType;
        }

        internal IDevice Device { get; }

        internal string SensorId { get; }

        internal DataModel.SensorType SensorType { get; }

        internal GattRxTxReadResult GattRxTxReadResult { get; set; } = GattRxTxReadResult.Failed;

        internal byte[]? PayloadBytes { get; set; } = null;
    }
}
