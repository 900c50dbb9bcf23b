/*
 * Converts event types to and from the text labels used in the JSON through one dictionary keyed
 * by label. Reading looks the label up by key, and writing scans the values for the first entry
 * that matches.
 */
namespace DataModel
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Glog;
  using Newtonsoft.Json;

  internal class BelmetecEventTypeConverter : JsonConverter<EventType>
  {
    /// <summary>
    /// Each event type is listed once, so the reverse search in WriteJson finds at most one label.
    /// Keys use the default comparer, so a label must match exactly, including case and spaces.
    /// </summary>
    private readonly Dictionary<string, EventType> _eventTypeDictionary = new Dictionary<string, EventType>()
    {
      { "Shock", EventType.Motion },
      { "Position", EventType.Position },
      { "Freefall", EventType.FreeFall },
      { "upper Temperature", EventType.TemperatureHigh },
      { "lower Temperature", EventType.TemperatureLow },
      { "Tamper light", EventType.LightBright },
      { "Tamper dark", EventType.LightDark },
      { "Battery low", EventType.BatteryLow },
      { "Battery empty", EventType.BatteryEmpty },
      { "Alive Shock", EventType.Alive },
      { "Environmental Condition", EventType.EnvironmentalCondition }
    };

    public override void WriteJson(JsonWriter writer, EventType value, JsonSerializer serializer)
    {
      // A type with no entry yields the default pair, whose null key is written as an empty
      // string.
      KeyValuePair<string, EventType> kvp = this._eventTypeDictionary.FirstOrDefault(item => item.Value.Equals(value));
      writer.WriteValue((!string.IsNullOrEmpty(kvp.Key)) ? kvp.Key : string.Empty);
    }

    public override EventType ReadJson(JsonReader reader, Type objectType, EventType existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
      // Any label not present in the dictionary is read as Unknown rather than causing an error.
      string value = (string)reader.Value;
      if (!this._eventTypeDictionary.ContainsKey(value))
      {
        return EventType.Unknown;
      }

      return this._eventTypeDictionary[value];
    }
  }
}
