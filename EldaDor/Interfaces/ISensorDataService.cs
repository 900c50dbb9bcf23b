/*
 * Declares LifetimeEvent and a service that saves parsed readings with their NDEF payload, shows
 * history, and decides from a sensor id and last read time whether to read again.
 */
using System;
using EldaDor.Models;

namespace EldaDor.Interfaces
{
    public enum LifetimeEvent
    {
        Sleep,
        NfcRead
    }

    public interface ISensorDataService
    {
        void ShowHistoryList();
        void SaveGlogSensorData(GlogSensorModel glogSensorData, byte[] ndefPayload);
        void SaveAndShowGlogSensorData(GlogSensorModel glogSensorData, byte[] ndefPayload);
        bool IsReadDataRequired(string sensorId, DateTime? lastReadUtcTimestamp);
    }
}
