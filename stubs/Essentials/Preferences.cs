// Stands in for Xamarin.Essentials' Preferences: the values are kept in a JSON file, preferences.json, in the folder
// named by the setting SYRIRIA_DATA_DIR, or else in Syriria under the user's local application data folder.
// The file is read on every call and written on every change, so a changed SYRIRIA_DATA_DIR takes effect at once.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object _lock = new object();

        public static bool ContainsKey(string key)
        {
            lock (_lock)
                return Load(FilePath).ContainsKey(key);
        }

        public static void Remove(string key)
        {
            lock (_lock)
            {
                var path = FilePath;
                var values = Load(path);
                if (values.Remove(key))
                    Save(path, values);
            }
        }

        public static string Get(string key, string defaultValue) => GetValue(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => GetValue(key, defaultValue);
        public static int Get(string key, int defaultValue) => GetValue(key, defaultValue);
        public static long Get(string key, long defaultValue) => GetValue(key, defaultValue);
        public static double Get(string key, double defaultValue) => GetValue(key, defaultValue);

        // As on the device, setting a null string removes the key.
        public static void Set(string key, string value)
        {
            if (value == null)
                Remove(key);
            else
                SetValue(key, value);
        }

        public static void Set(string key, bool value) => SetValue(key, value);
        public static void Set(string key, int value) => SetValue(key, value);
        public static void Set(string key, long value) => SetValue(key, value);
        public static void Set(string key, double value) => SetValue(key, value);

        static string FilePath
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("SYRIRIA_DATA_DIR");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Syriria");
                return Path.Combine(folder, "preferences.json");
            }
        }

        static T GetValue<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                var values = Load(FilePath);
                return values.TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
            }
        }

        static void SetValue<T>(string key, T value)
        {
            lock (_lock)
            {
                var path = FilePath;
                var values = Load(path);
                values[key] = JToken.FromObject(value);
                Save(path, values);
            }
        }

        static JObject Load(string path)
        {
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        static void Save(string path, JObject values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Written beside the file first, then swapped in, so a reader never sees half a file.
            var temp = path + ".tmp";
            File.WriteAllText(temp, values.ToString(Formatting.Indented));
            if (File.Exists(path))
                File.Replace(temp, path, null);
            else
                File.Move(temp, path);
        }
    }
}
