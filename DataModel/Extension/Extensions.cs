using System;
using System.Globalization;
using System.Linq;
using DataModel.Enums;
using DataModel.Json;

namespace DataModel.Extension
{
  public static class DateTimeExtension
  {
    /// <summary>
    /// Null gives Globals.BelmetecDateTimeBase; any other value is returned in UTC.
    /// </summary>
    public static DateTime GetBelmetecUtcTime(this DateTime? dateTime)
    {
      if (!dateTime.HasValue) return Globals.BelmetecDateTimeBase;
      return dateTime.Value.Kind == DateTimeKind.Local ? dateTime.Value.ToUniversalTime() : DateTime.SpecifyKind(dateTime.Value, DateTimeKind.Utc);
    }

    /// <summary>
    /// The base date (and anything before it) means "not set".
    /// </summary>
    public static bool IsEmpty(this DateTime dateTime) => dateTime <= Globals.BelmetecDateTimeBase;

    public static bool IsNullOrEmpty(this DateTime? dateTime) => !dateTime.HasValue || dateTime.Value.IsEmpty();

    /// <summary>
    /// An empty date gives an empty text.
    /// </summary>
    public static string ToLocalTimeCurrentCultureString(this DateTime dateTime) =>
      dateTime.IsEmpty() ? string.Empty : dateTime.ToLocalTime().ToString(CultureInfo.CurrentCulture);
  }

  public static class ValueExtension
  {
    /// <summary>
    /// A null mask counts as no flags.
    /// </summary>
    public static InfoWriteFlags? SetFlag(this InfoWriteFlags? flags, InfoWriteFlags flag) => (flags ?? 0) | flag;

    /// <summary>
    /// Digits as hex nibbles, left-padded with 0xF to four: "12" gives 0xFF12, "" gives 0xFFFF.
    /// </summary>
    public static int ToPinIntegerValue(this string pin)
    {
      var text = (pin ?? string.Empty).PadLeft(4, 'F');
      return int.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value) ? value : 0xFFFF;
    }

    public static string ToPinStringValue(this int pinValue) => pinValue.ToString("X4").TrimStart('F');

    /// <summary>
    /// Milliseconds between two samples at this data rate in Hz.
    /// </summary>
    public static double SamplingInterval(this int datarate) => datarate == 0 ? 0 : 1000.0 / datarate;

    /// <summary>
    /// Ordinal comparison in which null and empty are equal.
    /// </summary>
    public static bool CompareExt(this string text, string other) => string.Equals(text ?? string.Empty, other ?? string.Empty, StringComparison.Ordinal);

    public static bool IsHexDigitString(this string text) => text != null && text.All(Uri.IsHexDigit);

    public static bool IsValidSensorId(this string text) => text != null && text.Length == Globals.EmptySensorId.Length && text.IsHexDigitString();

    /// <summary>
    /// Clamps into minimum..maximum and rounds to a multiple of step.
    /// </summary>
    public static double IsWithin(this double value, double minimum, double maximum, double step)
    {
      var rounded = step > 0 ? Math.Round(value / step) * step : value;
      return Math.Max(minimum, Math.Min(maximum, rounded));
    }
  }

  /// <summary>
  /// Null-tolerant accessors for the last operation, like OverallOperationsExtension.
  /// </summary>
  public static class LastOperationExtension
  {
    public static DateTime StartTimestamp(this LastOperation lastOperation) => lastOperation?.start ?? Globals.BelmetecDateTimeBase;
    public static DateTime StopTimestamp(this LastOperation lastOperation) => lastOperation?.stop ?? Globals.BelmetecDateTimeBase;
    public static double DurationInHours(this LastOperation lastOperation) => lastOperation?.duration ?? 0.0;
    public static int RpmCurrent(this LastOperation lastOperation) => lastOperation?.rpmCurrent ?? 0;
    public static int RpmAverage(this LastOperation lastOperation) => lastOperation?.rpmAverage ?? 0;
    public static uint RpmPeak(this LastOperation lastOperation) => lastOperation?.rpmPeak ?? 0;
    public static DateTime RpmPeakTimestamp(this LastOperation lastOperation) => lastOperation?.rpmPeakTime ?? Globals.BelmetecDateTimeBase;
    public static double TemperatureCurrent(this LastOperation lastOperation) => lastOperation?.temperatureCurrent ?? 0.0;
    public static double TemperatureAverage(this LastOperation lastOperation) => lastOperation?.temperatureAverage ?? 0.0;
    public static double TemperaturePeak(this LastOperation lastOperation) => lastOperation?.temperaturePeak ?? 0.0;
    public static DateTime TemperaturePeakTimestamp(this LastOperation lastOperation) => lastOperation?.temperaturePeakTime ?? Globals.BelmetecDateTimeBase;
    public static double HumidityCurrent(this LastOperation lastOperation) => lastOperation?.humidityCurrent ?? 0.0;
    public static double HumidityAverage(this LastOperation lastOperation) => lastOperation?.humidityAverage ?? 0.0;
    public static double HumidityPeak(this LastOperation lastOperation) => lastOperation?.humidityPeak ?? 0.0;
    public static DateTime HumidityPeakTimestamp(this LastOperation lastOperation) => lastOperation?.humidityPeakTime ?? Globals.BelmetecDateTimeBase;
  }
}
