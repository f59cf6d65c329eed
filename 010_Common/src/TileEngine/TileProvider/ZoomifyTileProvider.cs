using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using RalsaRo.Geometry2D;

namespace TileEngine.TileProvider
{
    /// <summary>
    /// Tiles of a drawing cut as a Zoomify pyramid: the image of WIDTH x HEIGHT pixels is stored
    /// at its full size on the deepest level and halved on every level above, in tiles of
    /// TILESIZE pixels, grouped 256 to a "TileGroupN" folder. Map space is the image's pixel space
    /// at full size unless the map properties give the drawing's extent.
    /// </summary>
    public class ZoomifyTileProvider : TileProviderBase
    {
        public string BaseUrl { get; }
        public int ImageWidth { get; }
        public int ImageHeight { get; }

        public ZoomifyTileProvider(string baseUrl, int imageWidth, int imageHeight, int tileSize, Double2? min = null, Double2? max = null)
        {
            BaseUrl = baseUrl?.TrimEnd('/', '\\') ?? string.Empty;
            ImageWidth = Math.Max(1, imageWidth);
            ImageHeight = Math.Max(1, imageHeight);
            TileSize = tileSize > 0 ? tileSize : 256;

            int largest = Math.Max(ImageWidth, ImageHeight);
            MaxZoomLevel = largest <= TileSize ? 0 : (int)Math.Ceiling(Math.Log(largest / (double)TileSize, 2) - 1e-9);

            Min = min ?? Double2.Zero;
            Max = max ?? new Double2(ImageWidth, ImageHeight);
            // One image pixel at the deepest level spans (Max - Min) / image size map units.
            PixelSizeLevel0 = (Max.X - Min.X) / ImageWidth * Math.Pow(2, MaxZoomLevel);
        }

        public static ZoomifyTileProvider CreateFromProperties(string baseUrl, XElement mapXML, XElement imageXML)
        {
            int width = ReadInt(imageXML, "WIDTH");
            int height = ReadInt(imageXML, "HEIGHT");
            int tileSize = ReadInt(imageXML, "TILESIZE");

            Double2? min = null, max = null;
            if (mapXML != null && HasAttribute(mapXML, "MINX") && HasAttribute(mapXML, "MAXX"))
            {
                min = new Double2(ReadDouble(mapXML, "MINX"), ReadDouble(mapXML, "MINY"));
                max = new Double2(ReadDouble(mapXML, "MAXX"), ReadDouble(mapXML, "MAXY"));
            }
            return new ZoomifyTileProvider(baseUrl, width, height, tileSize, min, max);
        }

        public static ZoomifyTileProvider CreateFromProperties(Common.TilemapMetaData metaData, AABS uv, string baseUrl)
        {
            return new ZoomifyTileProvider(baseUrl, metaData.Width, metaData.Height, metaData.TileSize, uv.Min, uv.Max);
        }

        public override Int2 TileCount(int level)
        {
            double scale = Math.Pow(2, MaxZoomLevel - level);
            int w = (int)Math.Ceiling(ImageWidth / scale);
            int h = (int)Math.Ceiling(ImageHeight / scale);
            return new Int2(Math.Max(1, (w + TileSize - 1) / TileSize), Math.Max(1, (h + TileSize - 1) / TileSize));
        }

        /// <summary>
        /// Tiles are numbered from level 0, row by row; every 256 tiles start a new group.
        /// </summary>
        public int GetTileGroup(int x, int y, int level)
        {
            int index = 0;
            for (int l = 0; l < level; l++)
            {
                var count = TileCount(l);
                index += count.X * count.Y;
            }
            index += y * TileCount(level).X + x;
            return index / 256;
        }

        public override string GetTileUrl(int x, int y, int level)
        {
            return $"{BaseUrl}/TileGroup{GetTileGroup(x, y, level)}/{level}-{x}-{y}.jpg";
        }

        static XAttribute Find(XElement element, string name)
        {
            return element?.DescendantsAndSelf().Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
        }

        static bool HasAttribute(XElement element, string name) => Find(element, name) != null;

        static int ReadInt(XElement element, string name)
        {
            return (int)Math.Round(ReadDouble(element, name));
        }

        static double ReadDouble(XElement element, string name)
        {
            var attribute = Find(element, name);
            return attribute == null ? 0 : double.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }
    }
}
