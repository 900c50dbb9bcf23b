/*
 * Holds shared constants and small helpers. These are the Unix epoch used as the unset date, a
 * shortcut to the stop settings, conversions between minutes and milliseconds, and
 * firmware-release checks written as int extension methods.
 */
namespace DataModel
{
  using System;
  using Json;

  public static class Globals
  {
    public const int RecordTypeLength = 22;
    public const string EmptyGuidD = "00000000-0000-0000-0000-000000000000";
    public const string EmptySensorId = "000000000000";
    public const byte ShockFallDurationToUseTiltIntervalAsCloudSetting = 83;
    internal const Enums.SettingsFlags TamperUsedAsNewSettings = Enums.SettingsFlags.Required1 | Enums.SettingsFlags.Required2 | Enums.SettingsFlags.Required3;

    private const int Glog2FirmwareReleaseSupportsEN60721Classification = 603;
    private const int Glog2FirmwareReleaseSupportsWriteBleFeature = 611;

    /// <summary>
    /// A new value is built on each get. Other code compares dates with it to decide whether a date
    /// is unset.
    /// </summary>
    public static DateTime BelmetecDateTimeBase
    {
      get
      {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      }
    }

    public static ISensorData SensorDataStopSensor(int datarate, double duration, SensorType sensorType)
    {
      return SensorDataFactory.StopSettings(datarate, duration, sensorType);
    }

    /// <summary>
    /// Example: 5 minutes gives 300000. Convert.ToInt32 throws OverflowException once the result
    /// exceeds the int range, at roughly 35791 minutes.
    /// </summary>
    public static int MinutesToMilliseconds(int minutes)
    {
      return Convert.ToInt32(TimeSpan.FromMinutes(minutes).TotalMilliseconds);
    }

    public static int MillisecondsToMinutes(int milliseconds)
    {
      // Convert.ToInt32 rounds half to even, so 90000 ms (1.5 minutes) gives 2 and 150000 ms (2.5
      // minutes) also gives 2.
      return Convert.ToInt32(TimeSpan.FromMilliseconds(milliseconds).TotalMinutes);
    }

    /// <summary>
    /// A release of 603 or later counts as supporting it, so 602 returns false. The BLE write check
    /// works the same way with 611.
    /// </summary>
    public static bool SupportsEN60721Classification(this int firmwareRelease)
    {
      return firmwareRelease >= Glog2FirmwareReleaseSupportsEN60721Classification;
    }

    public static bool SupportsWriteBleFeature(this int firmwareRelease)
    {
      return firmwareRelease >= Glog2FirmwareReleaseSupportsWriteBleFeature;
    }
  }
}
