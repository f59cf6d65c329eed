// Stands in for Xamarin.Essentials' DeviceInfo: describes this machine. Manufacturer and model come from the
// firmware's DMI data where the system shows it; the app runs as its Android head, on a phone-sized screen.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Model => ReadDmi("product_name") ?? "unknown";

        public static string Manufacturer => ReadDmi("sys_vendor") ?? "unknown";

        public static string Name => Environment.MachineName;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static Version Version => Environment.OSVersion.Version;

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static DeviceType DeviceType => DeviceType.Virtual;

        private static string ReadDmi(string name)
        {
            try
            {
                var path = Path.Combine("/sys/class/dmi/id", name);
                if (!File.Exists(path))
                    return null;
                var value = File.ReadAllText(path).Trim();
                return value.Length == 0 ? null : value;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
