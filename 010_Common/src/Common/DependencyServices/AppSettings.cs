using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Common.DependencyServices
{
    /// <summary>
    /// Typed settings on top of the platform's string/bool store (IAppSettings). Values the store
    /// has no type for are kept as invariant text; an empty string means "not set".
    /// </summary>
    public static class AppSettings
    {
        const string ListSeparator = "\u001f";

        static IAppSettings Settings => DependencyServiceFactory.AppSettings;

        public static string GetString(string key, string defaultValue = "")
        {
            return Settings.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Settings.SetString(key, value);
        }

        public static bool GetBoolean(string key, bool defaultValue = false)
        {
            return Settings.GetBool(key, defaultValue);
        }

        public static void SetBoolean(string key, bool value)
        {
            Settings.SetBool(key, value);
        }

        /// <summary>
        /// Null when the key was never set or was set to null.
        /// </summary>
        public static bool? GetBooleanNullable(string key)
        {
            var text = Settings.GetString(key, "");
            if (bool.TryParse(text, out bool value))
                return value;
            return null;
        }

        public static void SetBooleanNullable(string key, bool? value)
        {
            Settings.SetString(key, value.HasValue ? value.Value.ToString(CultureInfo.InvariantCulture) : "");
        }

        /// <summary>
        /// Kept as round-trip text, so the kind (local/UTC) survives; null when not set.
        /// </summary>
        public static DateTime? GetDateTime(string key)
        {
            var text = Settings.GetString(key, "");
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime value))
                return value;
            return null;
        }

        public static void SetDateTime(string key, DateTime? value)
        {
            Settings.SetString(key, value.HasValue ? value.Value.ToString("o", CultureInfo.InvariantCulture) : "");
        }

        public static List<string> GetList(string key)
        {
            var text = Settings.GetString(key, "");
            if (string.IsNullOrEmpty(text))
                return new List<string>();
            return text.Split(new[] { ListSeparator }, StringSplitOptions.None).ToList();
        }

        public static void SetList(string key, IEnumerable<string> values)
        {
            Settings.SetString(key, values == null ? "" : string.Join(ListSeparator, values));
        }

        /// <summary>
        /// A list kept as one text, its items parted by <paramref name="separator"/> and each read
        /// back through <paramref name="parse"/>; empty when nothing is kept.
        /// </summary>
        public static List<T> GetList<T>(string key, Func<string, T> parse, char separator)
        {
            var text = Settings.GetString(key, "");
            if (string.IsNullOrEmpty(text))
                return new List<T>();
            return text.Split(separator).Select(parse).ToList();
        }

        public static void SetList<T>(string key, IEnumerable<T> values, char separator)
        {
            Settings.SetString(key, values == null ? "" : string.Join(separator.ToString(), values));
        }
    }
}
