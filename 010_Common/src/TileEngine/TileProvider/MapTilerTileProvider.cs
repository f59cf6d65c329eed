using System;
using Common.Models;
using RalsaRo.Geometry2D;

namespace TileEngine.TileProvider
{
    /// <summary>
    /// Street and satellite map tiles. Map space is (easting, -northing) of the map's projection,
    /// so tile rows grow downward with Y like the tiles do; for web mercator the whole world is
    /// one tile at level 0.
    /// </summary>
    public class MapTilerTileProvider : TileProviderBase
    {
        /// <summary>
        /// Half the circumference of the earth in web mercator metres.
        /// </summary>
        public const double MercatorExtent = 20037508.342789244;

        public const int DefaultMaxZoomLevel = 20;

        public MapTypeBase MapType { get; }

        protected MapTilerTileProvider(MapTypeBase mapType)
        {
            MapType = mapType;
            TileSize = mapType.TileSize > 0 ? mapType.TileSize : 256;
            double earthSize = 2 * MercatorExtent;
            var bounds = mapType.GetBoundingBox(earthSize);
            Min = bounds.Min;
            Max = bounds.Max;
            PixelSizeLevel0 = mapType.GetPixelSizeLevel0(earthSize);
            MaxZoomLevel = DefaultMaxZoomLevel;
        }

        public static MapTilerTileProvider Create(MapTypeBase mapType)
        {
            return new MapTilerTileProvider(mapType);
        }

        public override string GetTileUrl(int x, int y, int level)
        {
            return MapType.GetUrl(x, y, level);
        }

        /// <summary>
        /// The north-west corner in map space: the mercator world's, or the given easting and
        /// northing.
        /// </summary>
        public static Double2 TopLeft(bool mercator, double x, double y, int level)
        {
            return mercator ? new Double2(-MercatorExtent, -MercatorExtent) : new Double2(x, -y);
        }

        /// <summary>
        /// The south-east corner in map space: the mercator world's, or the given easting and
        /// northing.
        /// </summary>
        public static Double2 BottomRight(bool mercator, double x, double y, int level)
        {
            return mercator ? new Double2(MercatorExtent, MercatorExtent) : new Double2(x, -y);
        }
    }
}
