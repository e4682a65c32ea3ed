// Stands in for Xamarin.Essentials.Preferences: the app's key/value settings, kept in a JSON file under the host data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object gate = new object();
        private static string loadedPath;
        private static Dictionary<string, JsonElement> values;

        /// <summary>
        /// The settings file: shared_prefs/xamarin.essentials.json in the host data folder.
        /// </summary>
        private static string FilePath => Path.Combine(HostData.Dir, "shared_prefs", "xamarin.essentials.json");

        public static bool ContainsKey(string key)
        {
            lock (gate)
            {
                return Values().ContainsKey(key);
            }
        }

        public static void Remove(string key)
        {
            lock (gate)
            {
                if (Values().Remove(key))
                {
                    Save();
                }
            }
        }

        public static string Get(string key, string defaultValue)
        {
            return TryRead(key, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultValue;
        }

        public static bool Get(string key, bool defaultValue)
        {
            return TryRead(key, out var value) && value.ValueKind is JsonValueKind.True or JsonValueKind.False
                ? value.GetBoolean()
                : defaultValue;
        }

        /// <summary>
        /// Setting a null string removes the key, as Android's preference editor does.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Remove(key);
                return;
            }
            Write(key, JsonSerializer.SerializeToElement(value));
        }

        public static void Set(string key, bool value) => Write(key, JsonSerializer.SerializeToElement(value));

        private static bool TryRead(string key, out JsonElement value)
        {
            lock (gate)
            {
                return Values().TryGetValue(key, out value);
            }
        }

        private static void Write(string key, JsonElement value)
        {
            lock (gate)
            {
                Values()[key] = value;
                Save();
            }
        }

        /// <summary>
        /// The values of the current settings file, read again when the host data folder changed.
        /// </summary>
        private static Dictionary<string, JsonElement> Values()
        {
            var path = FilePath;
            if (values == null || loadedPath != path)
            {
                values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? new Dictionary<string, JsonElement>()
                    : new Dictionary<string, JsonElement>();
                loadedPath = path;
            }
            return values;
        }

        /// <summary>
        /// Writes the whole file through a temporary one, so a reader never sees half of it.
        /// </summary>
        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
            var temp = loadedPath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, loadedPath, true);
        }
    }
}
