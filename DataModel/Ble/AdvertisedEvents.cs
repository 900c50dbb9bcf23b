using System;

namespace DataModel.Ble
{
    /// <summary>
    /// Event kinds a sensor has recorded since its last read, one bit each in the advertisement.
    /// </summary>
    [Flags]
    public enum AdvertisedEvents : byte
    {
        None = 0,
        Shock = 1,
        Temperature = 2,
        Humidity = 4,
        Tamper = 8,
        Battery = 16
    }
}
