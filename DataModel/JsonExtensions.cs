/*
 * Extension wrappers that send every serialize and deserialize call through the shared settings,
 * so callers get the custom date and event-type handling.
 */
namespace DataModel
{
  using Newtonsoft.Json;

  public static class JsonExtensions
  {
    public static T Deserialize<T>(this string jsonString)
    {
      return JsonConvert.DeserializeObject<T>(jsonString, JsonConvertSettings.JsonConvertDeserializeSettings);
    }

    /// <summary>
    /// The output is indented unless compact is true.
    /// </summary>
    public static string Serialize(this object jsonObject, bool compact = false)
    {
      return JsonConvert.SerializeObject(jsonObject, compact ? JsonConvertSettings.JsonConvertSerializeSettingsCompact : JsonConvertSettings.JsonConvertSerializeSettingsFormatted);
    }
  }
}
