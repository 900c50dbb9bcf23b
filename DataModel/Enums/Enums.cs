using System;

namespace DataModel.Enums
{
  /// <summary>
  /// The class kept in bits 6 and 7 of the shock sensing axes.
  /// </summary>
  public enum EN60721Class
  {
    ClassificationNone = 0,
    Classification2M4 = 1,
    Classification2M5 = 2,
    Classification2M6 = 3
  }

  /// <summary>
  /// Carried in the peak index of a shock detail.
  /// </summary>
  [Flags]
  public enum EN60721ResultFlags
  {
    None = 0,
    ExceededXAxis = 0x01,
    ExceededYAxis = 0x02,
    ExceededZAxis = 0x04
  }

  /// <summary>
  /// Stored in the tamper duration byte; Required1..3 make the 0xD0 marker of the new settings.
  /// </summary>
  [Flags]
  public enum SettingsFlags : byte
  {
    None = 0,
    NoShockValuesLimit = 0x01,
    DisplayPin = 0x02,
    StopPin = 0x04,
    Required3 = 0x10,
    Required2 = 0x40,
    Required1 = 0x80
  }

  [Flags]
  public enum InfoWriteFlags : ushort
  {
    Time = 0x0001,
    ForcedStartTime = 0x0002,
    ForcedStopTime = 0x0004,
    Guid = 0x0008,
    CustomerText = 0x0010,
    ProfileName = 0x0020,
    ActivityDuration = 0x0040,
    SensorId = 0x0080,
    RtcOffsetCalibration = 0x0100
  }

  [Flags]
  public enum ShockWriteFlags : byte
  {
    Datarate = 0x01,
    Duration = 0x02,
    Threshold = 0x04,
    SensingAxes = 0x08,
    FallDuration = 0x10,
    TiltInterval = 0x20,
    CurrentPosition = 0x40
  }

  [Flags]
  public enum TemperatureWriteFlags : byte
  {
    Interval = 0x01,
    ThresholdUpper = 0x02,
    ThresholdLower = 0x04
  }

  [Flags]
  public enum ClimateWriteFlags : byte
  {
    Interval = 0x01,
    TemperatureRangeUpper = 0x02,
    TemperatureRangeLower = 0x04,
    HumidityRangeUpper = 0x08,
    LoggingFlags = 0x10
  }

  [Flags]
  public enum BatteryWriteFlags : byte
  {
    None = 0
  }

  [Flags]
  public enum TamperWriteFlags : byte
  {
    Interval = 0x01,
    Duration = 0x02,
    ThresholdDark = 0x04,
    ThresholdLight = 0x08
  }

  [Flags]
  public enum OperationalDataWriteFlags : byte
  {
    OptionFlags = 0x01,
    TemperatureHysteresis = 0x02,
    HumidityHysteresis = 0x04
  }
}
