// Stands in for Xamarin.Essentials' SecureStorage: values kept in one JSON file under the app data folder
// (secure_storage.json), readable by the file's owner only. There is no key store on this machine, so the file
// protection is the only protection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, string> s_values;

        private static string FilePath => Path.Combine(FileSystem.AppRoot, "secure_storage.json");

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            lock (s_lock)
                return Task.FromResult(Values().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (s_lock)
            {
                Values()[key] = value;
                Save();
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (s_lock)
            {
                if (!Values().Remove(key))
                    return false;
                Save();
                return true;
            }
        }

        public static void RemoveAll()
        {
            lock (s_lock)
            {
                Values().Clear();
                Save();
            }
        }

        private static Dictionary<string, string> Values()
        {
            if (s_values == null)
            {
                s_values = File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
            }
            return s_values;
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var temp = FilePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(s_values));
            // On Windows the file keeps the folder's default permissions and its values stay plain
            // JSON, whereas Xamarin.Essentials on UWP encrypts each value with the user's data
            // protection provider.
            if (!OperatingSystem.IsWindows())
                File.SetUnixFileMode(temp, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            File.Move(temp, FilePath, true);
        }
    }
}
