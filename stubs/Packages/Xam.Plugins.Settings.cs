// Replacement for the Xam.Plugins.Settings package (Plugin.Settings), which no registry here serves:
// CrossSettings.Current is a persistent key/value store, kept as a JSON file under the user's
// home folder (SurgeonApp/settings.json), with the members the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Clear and Contains of the plugin's settings are absent in this stub.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Every call here ignores fileName and keeps all keys in the one settings.json, whereas
        /// the plugin keeps a separate store for each name.
        /// </summary>
        T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null);
        bool AddOrUpdateValue<T>(string key, T value, string fileName = null);
        void Remove(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static ISettings current;

        /// <summary>The settings file of the user whose HOME folder this process runs under.</summary>
        public static ISettings Current
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SurgeonApp", "settings.json");
                if (!(current is SettingsImplementation file) || file.Path != path)
                    current = new SettingsImplementation(path);
                return current;
            }
        }
    }

    public class SettingsImplementation : ISettings
    {
        readonly object gate = new object();
        public string Path { get; }

        public SettingsImplementation(string path)
        {
            Path = path;
        }

        Dictionary<string, JToken> Load()
        {
            if (!File.Exists(Path))
                return new Dictionary<string, JToken>();
            return JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(Path)) ?? new Dictionary<string, JToken>();
        }

        void Save(Dictionary<string, JToken> values)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            File.WriteAllText(Path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        public T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null)
        {
            lock (gate)
            {
                var values = Load();
                if (!values.TryGetValue(key, out var token) || token.Type == JTokenType.Null)
                    return defaultValue;
                return token.ToObject<T>();
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value, string fileName = null)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save(values);
                return true;
            }
        }

        public void Remove(string key, string fileName = null)
        {
            lock (gate)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }
    }
}
