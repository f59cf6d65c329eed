using System.IO;
using System.Threading.Tasks;
using Common.Caching;
using Common.DependencyServices;

namespace TileEngine.TileProvider
{
    /// <summary>
    /// The disk cache of drawing tiles and the files that go with them (properties, grid lines,
    /// snapping, links), kept apart from the general data cache so it can be cleared on its own.
    /// </summary>
    public class TileCache : DataCache
    {
        static TileCache s_instance;
        static readonly object s_instanceLock = new object();

        public static new TileCache Instance
        {
            get
            {
                lock (s_instanceLock)
                {
                    if (s_instance == null)
                    {
                        s_instance = new TileCache(Path.Combine(DependencyServiceFactory.FileSystem.PersistentCacheFolderPath, "TileCache"));
                    }
                    return s_instance;
                }
            }
            set
            {
                lock (s_instanceLock)
                {
                    s_instance = value;
                }
            }
        }

        public TileCache(string folderPath) : base(folderPath)
        {
        }

        /// <summary>
        /// The cached bytes of url, if it is in the cache.
        /// </summary>
        public bool TryGetLocalFile(string url, out byte[] data)
        {
            data = Contains(url) ? Get(url) : null;
            return data != null;
        }

        /// <summary>
        /// What DownloadAndAddAsync stored: where, and its content in memory.
        /// </summary>
        public class DownloadResult
        {
            public DownloadResult(string url, string localPath, MemoryStream stream)
            {
                Url = url;
                LocalPath = localPath;
                Stream = stream;
            }

            public string Url { get; }
            public string LocalPath { get; }
            public MemoryStream Stream { get; }
        }

        /// <summary>
        /// Downloads url (again), stores it and reads the stored file into memory.
        /// </summary>
        public new async Task<DownloadResult> DownloadAndAddAsync(string url)
        {
            await base.DownloadAndAddAsync(url);
            return new DownloadResult(url, GetLocalFilePath(url), new MemoryStream(Get(url)));
        }
    }
}
