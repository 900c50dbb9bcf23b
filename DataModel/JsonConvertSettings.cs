/*
 * Builds three shared serializer settings once, in the static constructor: one for reading, and a
 * compact and an indented one for writing. All three use UTC date handling and both custom
 * converters. This way dates and event labels pass through the same rules in both directions.
 */
namespace DataModel
{
  using System.Globalization;
  using Newtonsoft.Json;

  internal static class JsonConvertSettings
  {
    /// <summary>
    /// The offset is a literal "+0000" and not a formatted zone. It is correct only because the
    /// settings force dates to UTC before writing.
    /// </summary>
    private const string BelmetecDateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'+0000'";

    internal static JsonSerializerSettings JsonConvertDeserializeSettings { get; }

    internal static JsonSerializerSettings JsonConvertSerializeSettingsCompact { get; }

    internal static JsonSerializerSettings JsonConvertSerializeSettingsFormatted { get; }

    static JsonConvertSettings()
    {
      // Reading ignores unknown members and null values, so extra or null fields in incoming JSON
      // do not cause errors. The date converter has no format set here and relies on the base ISO
      // parsing.
      JsonConvertDeserializeSettings = new JsonSerializerSettings
      {
        MissingMemberHandling = MissingMemberHandling.Ignore,
        NullValueHandling = NullValueHandling.Ignore,
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        Culture = CultureInfo.InvariantCulture,
        Converters =
        {
          new BelmetecDateTimeConverter(),
          new BelmetecEventTypeConverter()
        }
      };
      // Each settings object gets its own converter instances. The two write settings differ only
      // in Formatting.
      JsonConvertSerializeSettingsCompact = new JsonSerializerSettings
      {
        Formatting = Formatting.None,
        NullValueHandling = NullValueHandling.Ignore,
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        Converters =
        {
          new BelmetecDateTimeConverter()
          {
            DateTimeFormat = BelmetecDateTimeFormat,
            Culture = CultureInfo.InvariantCulture,
          },
          new BelmetecEventTypeConverter()
        }
      };
      JsonConvertSerializeSettingsFormatted = new JsonSerializerSettings
      {
        Formatting = Formatting.Indented,
        NullValueHandling = NullValueHandling.Ignore,
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        Converters =
        {
          new BelmetecDateTimeConverter()
          {
            DateTimeFormat = BelmetecDateTimeFormat,
            Culture = CultureInfo.InvariantCulture,
          },
          new BelmetecEventTypeConverter()
        }
      };
    }
  }
}
