using System;

namespace DataModel.Ble
{
    /// <summary>
    /// One advertisement of a sensor: the complete local name is its customer text. Two instances
    /// are equal when they come from the same device (Identifier).
    /// </summary>
    public class BleBelmetecDeviceBase
    {
        public BleBelmetecDeviceBase(string completeLocalName, Guid id, int rssi, string sensorId, SensorType sensorType, ExtendedAdvertisementData extendedData)
        {
            CustomerText = completeLocalName ?? string.Empty;
            Identifier = id;
            SignalStrength = rssi;
            SensorId = sensorId;
            SensorType = sensorType;
            ExtendedData = extendedData;
        }

        public string CustomerText { get; set; }

        public Guid Identifier { get; }

        /// <summary>
        /// RSSI in dBm.
        /// </summary>
        public int SignalStrength { get; }

        public string SensorId { get; }

        public SensorType SensorType { get; }

        /// <summary>
        /// Null when the advertisement carries no extended part.
        /// </summary>
        public ExtendedAdvertisementData ExtendedData { get; }

        public override bool Equals(object obj)
        {
            return obj is BleBelmetecDeviceBase other && Identifier.Equals(other.Identifier);
        }

        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }
    }
}
