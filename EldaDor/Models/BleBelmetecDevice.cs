/*
 * Wraps a Plugin.BLE IDevice as a BleBelmetecDeviceBase. It hands the base the device's Id and
 * Rssi plus the given name, sensor data and advertisement data, and keeps the IDevice.
 */
using DataModel;
using DataModel.Ble;

using Plugin.BLE.Abstractions.Contracts;


namespace EldaDor.Models;


public class BleBelmetecDevice : BleBelmetecDeviceBase
{
    public readonly IDevice Device;

    public BleBelmetecDevice(IDevice device, string completeLocalName, string sensorId, SensorType sensorType, ExtendedAdvertisementData extendedData) :
        base(completeLocalName, device.Id, device.Rssi, sensorId, sensorType, extendedData)
    {
        Device = device;
    }
}
