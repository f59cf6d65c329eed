// Stands in for Xamarin.Essentials' Preferences: key/value settings kept in a JSON file per shared name under the
// app data folder (shared_prefs/<name>.json), written through on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private const string DefaultName = "xamarin_essentials";
        private static readonly object s_lock = new object();
        private static readonly Dictionary<string, Dictionary<string, string>> s_stores = new Dictionary<string, Dictionary<string, string>>();

        public static bool ContainsKey(string key, string sharedName = null)
        {
            lock (s_lock)
                return Store(sharedName).ContainsKey(key);
        }

        public static void Remove(string key, string sharedName = null)
        {
            lock (s_lock)
            {
                if (Store(sharedName).Remove(key))
                    Save(sharedName);
            }
        }

        public static void Clear(string sharedName = null)
        {
            lock (s_lock)
            {
                Store(sharedName).Clear();
                Save(sharedName);
            }
        }

        public static string Get(string key, string defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => s);
        public static bool Get(string key, bool defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, bool.Parse);
        public static int Get(string key, int defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => int.Parse(s, CultureInfo.InvariantCulture));
        public static long Get(string key, long defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => long.Parse(s, CultureInfo.InvariantCulture));
        public static double Get(string key, double defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => double.Parse(s, CultureInfo.InvariantCulture));
        public static float Get(string key, float defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => float.Parse(s, CultureInfo.InvariantCulture));
        public static DateTime Get(string key, DateTime defaultValue, string sharedName = null) => Get(key, defaultValue, sharedName, s => DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)));

        public static void Set(string key, string value, string sharedName = null) => SetRaw(key, value, sharedName);
        public static void Set(string key, bool value, string sharedName = null) => SetRaw(key, value.ToString(), sharedName);
        public static void Set(string key, int value, string sharedName = null) => SetRaw(key, value.ToString(CultureInfo.InvariantCulture), sharedName);
        public static void Set(string key, long value, string sharedName = null) => SetRaw(key, value.ToString(CultureInfo.InvariantCulture), sharedName);
        public static void Set(string key, double value, string sharedName = null) => SetRaw(key, value.ToString("R", CultureInfo.InvariantCulture), sharedName);
        public static void Set(string key, float value, string sharedName = null) => SetRaw(key, value.ToString("R", CultureInfo.InvariantCulture), sharedName);
        public static void Set(string key, DateTime value, string sharedName = null) => SetRaw(key, value.ToBinary().ToString(CultureInfo.InvariantCulture), sharedName);

        private static T Get<T>(string key, T defaultValue, string sharedName, Func<string, T> parse)
        {
            lock (s_lock)
            {
                if (!Store(sharedName).TryGetValue(key, out var raw) || raw == null)
                    return defaultValue;
                try
                {
                    return parse(raw);
                }
                catch (FormatException)
                {
                    return defaultValue;
                }
            }
        }

        private static void SetRaw(string key, string value, string sharedName)
        {
            lock (s_lock)
            {
                // As on the device, setting null removes the key.
                if (value == null)
                    Store(sharedName).Remove(key);
                else
                    Store(sharedName)[key] = value;
                Save(sharedName);
            }
        }

        private static string PathOf(string sharedName)
        {
            return System.IO.Path.Combine(FileSystem.AppRoot, "shared_prefs", (string.IsNullOrEmpty(sharedName) ? DefaultName : sharedName) + ".json");
        }

        private static Dictionary<string, string> Store(string sharedName)
        {
            var path = PathOf(sharedName);
            if (!s_stores.TryGetValue(path, out var store))
            {
                store = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
                s_stores[path] = store;
            }
            return store;
        }

        private static void Save(string sharedName)
        {
            var path = PathOf(sharedName);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(Store(sharedName)));
            File.Move(temp, path, true);
        }
    }
}
