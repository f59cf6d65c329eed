using System;
using System.IO;

namespace Common.Utilities
{
    /// <summary>
    /// Big downloads are fetched in parts side by side into <see cref="TempFolder"/>; what is left
    /// there (of an aborted download) is cleaned away when the caches are cleared.
    /// </summary>
    public static class ParallelDownloader
    {
        public static string TempFolder { get; set; } = Path.Combine(Path.GetTempPath(), "ParallelDownloads");

        /// <summary>
        /// Deletes the parts in <see cref="TempFolder"/>; with <paramref name="deleteFolder"/> the
        /// folder goes as well. A part still open is left.
        /// </summary>
        public static void CleanTempFiles(bool deleteFolder)
        {
            if (!Directory.Exists(TempFolder))
                return;
            foreach (var file in Directory.GetFiles(TempFolder, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            if (deleteFolder)
            {
                try
                {
                    Directory.Delete(TempFolder, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
