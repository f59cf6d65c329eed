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
        /// Downloads url (again), stores it and opens the stored file.
        /// </summary>
        public new async Task<StreamResult> DownloadAndAddAsync(string url)
        {
            await base.DownloadAndAddAsync(url);
            return await GetOrDownload(url);
        }
    }
}
