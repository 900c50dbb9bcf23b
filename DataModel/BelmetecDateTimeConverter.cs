/*
 * Extends the ISO date converter so that dates not later than the Unix epoch are written as an
 * empty string, and dates that fail to parse are read back as the epoch.
 */
namespace DataModel
{
  using System;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  internal class BelmetecDateTimeConverter : IsoDateTimeConverter
  {
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      // A null or non-DateTime value makes this lifted comparison false. Such values, and the
      // epoch itself, fall through to the empty string.
      if ((value as DateTime?) > Globals.BelmetecDateTimeBase)
      {
        base.WriteJson(writer, value, serializer);
        return;
      }

      serializer.Serialize(writer, string.Empty);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      try
      {
        return base.ReadJson(reader, objectType, existingValue, serializer);
      }
      catch (Exception)
      {
        // Any exception from the base parse is swallowed and replaced by the epoch, so reading
        // never fails on a bad date.
        return Globals.BelmetecDateTimeBase;
      }
    }
  }
}
