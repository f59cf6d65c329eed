// Stands in for Xamarin.Essentials' FileSystem: the app's folders on this machine, under the local application
// data folder in the app's package name (as the Android stand-in's Context does): files/ and cache/.
using System;
using System.IO;
using System.Threading.Tasks;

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

        /// <summary>Opens a file shipped with the app (next to its assemblies, or under Assets/ there).</summary>
        public static Task<Stream> OpenAppPackageFileAsync(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));
            var path = Path.Combine(AppContext.BaseDirectory, filename);
            if (!File.Exists(path))
                path = Path.Combine(AppContext.BaseDirectory, "Assets", filename);
            return Task.FromResult<Stream>(File.OpenRead(path));
        }

        private static string CreatedDirectory(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
