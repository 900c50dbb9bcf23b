using System;
using System.Runtime.InteropServices;

namespace DataModel.Glog
{
  // Operation records of the rpm logger; nothing in this version reads them from a payload.
#pragma warning disable 0649

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogUsageInfo
  {
    /// <summary>
    /// Each declaration line lays its fields out left to right, so all uint fields come first, then
    /// the shorts and then the ushorts; reordering the names changes the byte layout.
    /// </summary>
    private uint startTime, stopTime, durationInSeconds, rpmPeak, rpmPeakTime, temperaturePeakTime, humidityPeakTime;
    private short rpmCurrent, rpmAverage, temperatureCurrent, temperatureAverage, temperaturePeak;
    private ushort humidityCurrent, humidityAverage, humidityPeak;

    /// <summary>
    /// A stored 0 converts to BelmetecDateTimeBase rather than to a null time.
    /// </summary>
    internal DateTime StartTime => GlogCrc.ToTime(startTime);
    internal DateTime StopTime => GlogCrc.ToTime(stopTime);
    /// <summary>
    /// Durations stay raw seconds, with no conversion.
    /// </summary>
    internal uint DurationInSeconds => durationInSeconds;
    internal int RpmCurrent => rpmCurrent;
    internal int RpmAverage => rpmAverage;
    internal uint RpmPeak => rpmPeak;
    internal DateTime RpmPeakTime => GlogCrc.ToTime(rpmPeakTime);
    /// <summary>
    /// Temperatures are signed tenths, so a stored 253 reads as 25.3 and -50 reads as -5.0.
    /// </summary>
    internal double TemperatureCurrent => temperatureCurrent / 10.0;
    internal double TemperatureAverage => temperatureAverage / 10.0;
    internal double TemperaturePeak => temperaturePeak / 10.0;
    internal DateTime TemperaturePeakTime => GlogCrc.ToTime(temperaturePeakTime);
    /// <summary>
    /// Humidity uses unsigned tenths and cannot read as negative.
    /// </summary>
    internal double HumidityCurrent => humidityCurrent / 10.0;
    internal double HumidityAverage => humidityAverage / 10.0;
    internal double HumidityPeak => humidityPeak / 10.0;
    internal DateTime HumidityPeakTime => GlogCrc.ToTime(humidityPeakTime);
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogOperationInfo
  {
    /// <summary>
    /// Same layout rule as GlogUsageInfo: uint fields first, then shorts, then ushorts, in the
    /// order written.
    /// </summary>
    private uint startTime, stopTime, totalOperationsCount, totalOperationsDuration, averageOperationDuration, maxOperationDuration;
    private uint maxOperationDurationTime, rpmPeakTime, temperaturePeakTime, humidityPeakTime;
    private short rpmAverage, rpmPeak, temperatureAverage, temperaturePeak;
    private ushort humidityAverage, humidityPeak;

    internal DateTime StartTime => GlogCrc.ToTime(startTime);
    internal DateTime StopTime => GlogCrc.ToTime(stopTime);
    internal uint TotalOperationsCount => totalOperationsCount;
    internal uint TotalOperationsDurationInSeconds => totalOperationsDuration;
    internal uint AverageOperationDurationInSeconds => averageOperationDuration;
    internal uint MaxOperationDurationInSeconds => maxOperationDuration;
    internal DateTime MaxOperationDurationTime => GlogCrc.ToTime(maxOperationDurationTime);
    /// <summary>
    /// Here rpm average and peak are signed shorts, whereas GlogUsageInfo stores its peak as a
    /// uint.
    /// </summary>
    internal int OverallRpmAverage => rpmAverage;
    internal int OverallRpmPeak => rpmPeak;
    internal DateTime OverallRpmPeakTime => GlogCrc.ToTime(rpmPeakTime);
    internal double OverallTemperatureAverage => temperatureAverage / 10.0;
    internal double OverallTemperaturePeak => temperaturePeak / 10.0;
    internal DateTime OverallTemperaturePeakTime => GlogCrc.ToTime(temperaturePeakTime);
    internal double OverallHumidityAverage => humidityAverage / 10.0;
    internal double OverallHumidityPeak => humidityPeak / 10.0;
    internal DateTime OverallHumidityPeakTime => GlogCrc.ToTime(humidityPeakTime);
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  internal struct GlogMaintenanceInfo
  {
    /// <summary>
    /// The record is 5 bytes, a uint time followed by a one-byte MaintenanceFlags, and
    /// MaintenanceFlags defines only None.
    /// </summary>
    private uint timestamp;
    private MaintenanceFlags flags;

    internal DateTime Timestamp => GlogCrc.ToTime(timestamp);
    internal MaintenanceFlags Flags => flags;
  }
}
