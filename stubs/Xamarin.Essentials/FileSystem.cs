// Stands in for Xamarin.Essentials' FileSystem: the app's folders on this machine, under the local application
// data folder in the app's package name (as the Android stand-in's Context does): files/ and cache/.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        internal static string AppRoot
        {
            get
            {
                var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (string.IsNullOrEmpty(root))
                    root = Path.GetTempPath();
                return Path.Combine(root, AppInfo.PackageName);
            }
        }

        public static string AppDataDirectory => CreatedDirectory(Path.Combine(AppRoot, "files"));

        public static string CacheDirectory => CreatedDirectory(Path.Combine(AppRoot, "cache"));

        private static string CreatedDirectory(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
