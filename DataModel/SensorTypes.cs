/*
 * Maps sensor types to display names and record-type strings, and answers per-type feature
 * questions. A private table holds, for each of the two known types, a display name and a
 * record-type string. Lookups search the table with FirstOrDefault and fall back to Unknown, an
 * empty string or the G-Log record type when nothing matches. The feature checks compare directly
 * with one or both types, so a new type must be added to both the table and these checks.
 */
namespace DataModel
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;

  public static class SensorTypes
  {
    /// <summary>
    /// The default equals the G-Log record type, so an unmatched type is written as a G-Log record.
    /// </summary>
    private const string DefaultRecordTypeAsString = "belmetec.de:logger:g-log";

    /// <summary>
    /// The fallback array is encoded once, and every caller that misses the table gets this same
    /// instance.
    /// </summary>
    private static readonly byte[] DefaultRecordTypeAsByteArray = ToByteArray(DefaultRecordTypeAsString);

    private static readonly List<Information> InformationList = new List<Information>()
    {
      new Information(SensorType.BelmetecGlog, "BELMETEC G-Log", "belmetec.de:logger:g-log"),
      new Information(SensorType.BelmetecGlog2, "BELMETEC G-Log 2", "belmetec.de:logv02:glog2"),
    };

    public static string UserFriendlyString(this SensorType sensorType)
    {
      return InformationList.FirstOrDefault(item => item.SensorType.Equals(sensorType))?.UserFriendlyString ?? string.Empty;
    }

    /// <summary>
    /// string.Equals here is ordinal and case-sensitive, and a null argument simply fails to match,
    /// giving Unknown.
    /// </summary>
    public static SensorType GetSensorTypeFromUserFriendlyString(this string userFriendlyString)
    {
      return InformationList.FirstOrDefault(item => item.UserFriendlyString.Equals(userFriendlyString))?.SensorType ?? SensorType.Unknown;
    }

    public static string GetRecordTypeAsString(this SensorType sensorType)
    {
      return InformationList.FirstOrDefault(item => item.SensorType.Equals(sensorType))?.RecordTypeAsString ?? DefaultRecordTypeAsString;
    }

    public static byte[] GetRecordTypeAsByteArray(this SensorType sensorType)
    {
      return InformationList.FirstOrDefault(item => item.SensorType.Equals(sensorType))?.RecordTypeAsByteArray ?? DefaultRecordTypeAsByteArray;
    }

    public static SensorType GetSensorTypeFromRecordTypeString(this string recordTypeAsString)
    {
      // The record-type string must match exactly. A null or unmatched string gives Unknown.
      return InformationList.FirstOrDefault(item => item.RecordTypeAsString.Equals(recordTypeAsString))?.SensorType ?? SensorType.Unknown;
    }

    public static SensorType GetSensorTypeFromJsonString(this string jsonString)
    {
      // The success flag is ignored. On failure TryParse leaves the default enum value, and this
      // overload is case-sensitive and also accepts numeric strings. Only a result of Unknown
      // falls through to G-Log.
      Enum.TryParse(jsonString, out SensorType sensorType);
      if (sensorType != SensorType.Unknown)
      {
        return sensorType;
      }

      return SensorType.BelmetecGlog;
    }

    /// <summary>
    /// G-Log alone supports temperature and RTC offset calibration. G-Log 2 alone supports EN60721,
    /// climate, BLE, turning shock off and extended configuration data. Both support shock.
    /// </summary>
    public static bool SupportsTemperatureFeature(this SensorType sensorType)
    {
      return sensorType == SensorType.BelmetecGlog;
    }

    public static bool SupportsShockFeature(this SensorType sensorType)
    {
      return sensorType == SensorType.BelmetecGlog
          || sensorType == SensorType.BelmetecGlog2;
    }

    public static bool SupportsEN60721Feature(this SensorType sensorType)
    {
      return sensorType == SensorType.BelmetecGlog2;
    }

    public static bool CanShockBeTurnedOff(this SensorType sensorType)
    {
      return sensorType == SensorType.BelmetecGlog2;
    }

    public static bool HasExtendedConfigData(this SensorType sensorType)
    {
      return sensorType == SensorType.BelmetecGlog2;
    }

    public static bool SupportsClimateFeature(this SensorType sensorType)
    {
      return sensorType == SensorType.BelmetecGlog2;
    }

    public static bool SupportsBleFeature(this SensorType sensorType)
    {
      return sensorType == SensorType.BelmetecGlog2;
    }

    public static bool SupportsRtcOffsetCalibration(this SensorType sensorType)
    {
      return sensorType == SensorType.BelmetecGlog;
    }

    private static byte[] ToByteArray(this string recordTypeAsString)
    {
      return Encoding.UTF8.GetBytes(recordTypeAsString);
    }

    private class Information
    {
      public Information(SensorType sensorType, string userFriendlyString, string recordTypeAsString)
      {
        this.SensorType = sensorType;
        this.UserFriendlyString = userFriendlyString;
        this.RecordTypeAsString = recordTypeAsString;
      }

      internal SensorType SensorType { get; }

      internal string UserFriendlyString { get; }

      internal string RecordTypeAsString { get; }

      /// <summary>
      /// A new UTF-8 array is built on each access.
      /// </summary>
      internal byte[] RecordTypeAsByteArray { get => this.RecordTypeAsString.ToByteArray(); }
    }
  }
}
