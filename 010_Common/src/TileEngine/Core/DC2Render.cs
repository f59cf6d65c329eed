using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Common;
using Common.Caching;
using RalsaRo.Geometry2D;

namespace TileEngine.Core
{
    /// <summary>
    /// Drawings in vector (DC2) form. A drawing's manifest, at its cache path plus ".xml", is a
    /// DC2 element with the full image size (Width, Height, TileSize) and the drawing's extent
    /// (MinU, MinV, MaxU, MaxV); the vector data itself is at the cache path plus ".dc2".
    /// </summary>
    public static class DC2Render
    {
        public const string ManifestSuffix = ".xml";
        public const string DataSuffix = ".dc2";

        /// <summary>
        /// Largest image, in bytes, drawn as one texture; bigger drawings are drawn from tiles.
        /// </summary>
        public const long StaticLimitBytes = 64L * 1024 * 1024;

        public class DC2Manifest
        {
            public TilemapMetaData Tilemap { get; set; }
            public AABS UV { get; set; }
        }

        public static long GetStaticLimit()
        {
            return StaticLimitBytes;
        }

        /// <summary>
        /// Reads a manifest file; (false, null) when it is missing or unreadable.
        /// </summary>
        public static (bool success, DC2Manifest manifest) LoadDC2Manifest(string localPath)
        {
            try
            {
                if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
                {
                    return (false, null);
                }
                var root = XElement.Load(localPath);
                double Read(string name) => double.Parse((string)root.Attribute(name), CultureInfo.InvariantCulture);
                var manifest = new DC2Manifest
                {
                    Tilemap = new TilemapMetaData
                    {
                        Width = (int)Read("Width"),
                        Height = (int)Read("Height"),
                        TileSize = root.Attribute("TileSize") == null ? 256 : (int)Read("TileSize")
                    },
                    UV = new AABS(new Double2(Read("MinU"), Read("MinV")), new Double2(Read("MaxU"), Read("MaxV")))
                };
                return (true, manifest);
            }
            catch (Exception e) when (e is IOException || e is System.Xml.XmlException || e is FormatException || e is ArgumentNullException)
            {
                return (false, null);
            }
        }

        /// <summary>
        /// Makes sure the drawing's manifest and vector data are in the data cache, downloading
        /// them if needed. Item1 tells whether the drawing is available in vector form; Item2 is
        /// the local manifest path.
        /// </summary>
        public static async Task<(bool, string)> GetOrDownloadDc2File(string cachePath)
        {
            if (string.IsNullOrEmpty(cachePath))
            {
                return (false, null);
            }
            var manifestUrl = cachePath + ManifestSuffix;
            var dataUrl = cachePath + DataSuffix;
            try
            {
                var cache = DataCache.Instance;
                if (!cache.Contains(manifestUrl) || !cache.Contains(dataUrl))
                {
                    if (!await cache.CanAccessRemoteFile(dataUrl))
                    {
                        return (false, null);
                    }
                    using (await cache.GetOrDownload(manifestUrl)) { }
                    using (await cache.GetOrDownload(dataUrl)) { }
                }
                var localManifest = cache.GetLocalFilePath(manifestUrl);
                return (LoadDC2Manifest(localManifest).success, localManifest);
            }
            catch (Exception)
            {
                return (false, null);
            }
        }
    }
}
