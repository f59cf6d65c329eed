// Stands in for Xamarin.Essentials' AppInfo: the app's package name, name and version. As on Android, they are those the
// app's manifest gives (AndroidManifest.xml beside the program): its package, its application's label, its versionName
// and versionCode.
using System;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        static readonly XNamespace s_android = "http://schemas.android.com/apk/res/android";

        public static string PackageName => s_manifest.Value.Attribute("package")?.Value
            ?? throw new InvalidOperationException("The app's manifest names no package.");

        static readonly Lazy<XElement> s_manifest = new Lazy<XElement>(() =>
        {
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            if (!System.IO.File.Exists(path))
                throw new InvalidOperationException("The app's AndroidManifest.xml is not beside the program: " + path);
            return XDocument.Load(path).Root;
        });

        public static string Name => s_manifest.Value.Element("application")?.Attribute(s_android + "label")?.Value;

        public static Version Version => Version.TryParse(VersionString, out var version) ? version : new Version(0, 0);

        public static string VersionString => s_manifest.Value.Attribute(s_android + "versionName")?.Value;

        public static string BuildString => s_manifest.Value.Attribute(s_android + "versionCode")?.Value;
    }
}
