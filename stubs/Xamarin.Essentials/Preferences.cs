// Stands in for Xamarin.Essentials.Preferences: the values live in preferences.json in the app's home folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Lock = new object();

        private static string FilePath => Path.Combine(AppHome.Folder, "preferences.json");

        /// <summary>
        /// Only bool and string overloads exist in this stub; Xamarin.Essentials also takes int,
        /// long, double, float and DateTime values, shared names, Remove, Clear and ContainsKey.
        /// </summary>
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);

        public static void Set(string key, bool value) => Write(key, value);

        public static void Set(string key, string value) => Write(key, value);

        private static T Read<T>(string key, T defaultValue)
        {
            lock (Lock)
            {
                return Load().TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
            }
        }

        private static void Write(string key, object value)
        {
            lock (Lock)
            {
                var values = Load();
                // A null value removes the key, so the next Get gives the caller's default.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = JToken.FromObject(value);
                File.WriteAllText(FilePath, values.ToString(Formatting.Indented));
            }
        }

        private static JObject Load() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
    }
}
