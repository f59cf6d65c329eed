using RalsaRo.Geometry2D;
using TileEngine.TileProvider;

namespace Common.Models
{
    /// <summary>
    /// A kind of background map: where its tiles come from and how they are projected. By default
    /// a map is web mercator over the whole world.
    /// </summary>
    public abstract class MapTypeBase
    {
        public string BaseURL { get; set; }
        public int TileSize { get; set; } = 256;
        public ProjectionTypeMap ProjectionType { get; set; } = ProjectionTypeMap.Mercator;

        public abstract string GetUrl(int x, int y, int level);

        public virtual AABS GetBoundingBox(double earthSize)
        {
            var aabs = new AABS();
            aabs.Update(MapTilerTileProvider.TopLeft(true, 0, 0, 0));
            aabs.Update(MapTilerTileProvider.BottomRight(true, 0, 0, 0));
            return aabs;
        }

        /// <summary>
        /// Map units per pixel at level 0, where one tile shows the whole earth.
        /// </summary>
        public virtual double GetPixelSizeLevel0(double earthSize)
        {
            return earthSize / TileSize;
        }

        public virtual int GetZone()
        {
            return 0;
        }
    }
}
