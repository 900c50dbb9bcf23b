using System;

namespace DataModel.Glog
{
  /// <summary>
  /// The numbers are the type codes of the payload's event items.
  /// </summary>
  public enum EventType : byte
  {
    Unknown = 0,
    Motion = 1,
    Position = 2,
    FreeFall = 3,
    TemperatureHigh = 4,
    TemperatureLow = 5,
    LightBright = 6,
    LightDark = 7,
    BatteryLow = 8,
    BatteryEmpty = 9,
    Alive = 10,
    EnvironmentalCondition = 11,
    MaxRpmForTimeFrameExceededWarning = 12,
    MaxRpmForTimeFrameExceededAbort = 13
  }

  [Flags]
  public enum MaintenanceFlags : byte
  {
    None = 0
  }

  /// <summary>
  /// The result of the last GlogReader.GetSensorData.
  /// </summary>
  public enum GlogValidation
  {
    Successful = 0,
    InvalidGuidACrc,
    InvalidGuidBCrc,
    InvalidConfigurationCrc,
    InvalidHistoryCrc,
    InvalidMeasurementDataCrc,
    InvalidSensor,
    InvalidConfigurationValue,
    InvalidMeasureValue
  }
}
