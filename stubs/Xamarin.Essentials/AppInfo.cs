// Stands in for Xamarin.Essentials' AppInfo: the app's package name, name and version. Name and version come
// from the entry assembly; the package name is the app's Android package.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => "com.calbedex.field";

        public static string Name => Assembly.GetEntryAssembly()?.GetName().Name ?? "Field";

        public static Version Version => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0);

        public static string VersionString
        {
            get
            {
                var informational = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                return string.IsNullOrEmpty(informational) ? Version.ToString() : informational;
            }
        }

        public static string BuildString => Version.Revision >= 0 ? Version.Revision.ToString() : Version.Build.ToString();
    }
}
