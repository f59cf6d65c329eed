// Stands in for Xamarin.Essentials' AppInfo: the app's package name, name and version. Name and version come
// from the entry assembly; the package name is the app's Android package, read from the app's manifest.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string PackageName => s_packageName.Value;

        // As on Android, the package name is the one the app's manifest gives (AndroidManifest.xml beside the program).
        static readonly Lazy<string> s_packageName = new Lazy<string>(() =>
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (!System.IO.File.Exists(path))
                throw new InvalidOperationException("The app's AndroidManifest.xml is not beside the program: " + path);
            return System.Xml.Linq.XDocument.Load(path).Root?.Attribute("package")?.Value
                ?? throw new InvalidOperationException("The app's manifest names no package: " + path);
        });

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
