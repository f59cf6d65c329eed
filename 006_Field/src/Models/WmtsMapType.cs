/*
 * Describes a WMTS tile map source built from a custom map type, giving the tile engine tile URLs,
 * a bounding box and a level-0 pixel size. The constructor copies the grid geometry, projection
 * and zone. It also decides once whether the URL is a template with placeholders or a base to
 * which query parameters are appended. The bounding box and the pixel size both switch on the
 * projection and throw for any projection they do not handle.
 */
using System;
using Common.Models;
using RalsaRo.Geometry2D;
using Field.Service;

namespace Field.Models
{
    public class WmtsMapType : MapTypeBase
    {
        /// <summary>
        /// Needs all three of {TileMatrix}, {TileRow} and {TileCol}. A URL with only some of them
        /// takes the appending route in GetUrl.
        /// </summary>
        private readonly bool _isParameterBased;
        public double TopLeftX;
        public double TopLeftY;
        public double TileHeight;
        public double TileWidth;
        public double PixelSizeLevel0;
        public int Zone;

        public WmtsMapType(APP_CustomMapType customMapType)
        {
            BaseURL = customMapType.DataURL;
            TileSize = customMapType.TileSize;

            _isParameterBased = BaseURL.Contains("{TileMatrix}") && 
                                BaseURL.Contains("{TileRow}") && 
                                BaseURL.Contains("{TileCol}");
            TopLeftX = customMapType.TopLeftX;
            TopLeftY = customMapType.TopLeftY;
            TileHeight = customMapType.TileHeight;
            TileWidth = customMapType.TileWidth;
            PixelSizeLevel0 = customMapType.PixelSizeLevel0;
            ProjectionType = (ProjectionTypeMap)customMapType.ProjectionType;
            Zone = customMapType.Zone;
        }

        public override AABS GetBoundingBox(double earthSize)
        {
            var aabs = new AABS();

            // For CRS84 the stored X and Y swap roles before the far corner is computed.
            var topLeftX = ProjectionType == ProjectionTypeMap.CRS84 ? TopLeftY : TopLeftX;
            var topLeftY = ProjectionType == ProjectionTypeMap.CRS84 ? TopLeftX : TopLeftY;

            // The extent is the level-0 pixel size times the tile size times the tile count.
            // Example: pixel size 10, 256-pixel tiles and TileWidth 4 put the right edge 10240
            // units from the left, and Y decreases going down.
            var bottomRightX = topLeftX + (PixelSizeLevel0 * TileSize*TileWidth);
            var bottomRightY = topLeftY - (PixelSizeLevel0 * TileSize*TileHeight);

            switch (ProjectionType)
            {
                case ProjectionTypeMap.Mercator:
                    // Mercator ignores the stored corners and takes the tile provider's level-0
                    // extent.
                    aabs.Update(TileEngine.TileProvider.MapTilerTileProvider.TopLeft(true, 0, 0, 0));
                    aabs.Update(TileEngine.TileProvider.MapTilerTileProvider.BottomRight(true, 0, 0, 0));
                    break;
                case ProjectionTypeMap.CRS84:
                    // The top-left corner gets TopLeftY first, the same swap used above.
                    aabs.Update(TileEngine.TileProvider.MapTilerTileProvider.TopLeft(false, TopLeftY, TopLeftX, 0));
                    aabs.Update(TileEngine.TileProvider.MapTilerTileProvider.BottomRight(false, bottomRightX, bottomRightY, 0));
                    break;
                case ProjectionTypeMap.ETRS89:
                    aabs.Update(TileEngine.TileProvider.MapTilerTileProvider.TopLeft(false, TopLeftX, TopLeftY, 0));
                    aabs.Update(TileEngine.TileProvider.MapTilerTileProvider.BottomRight(false, bottomRightX, bottomRightY, 0));
                    break;
                default:
                    throw new NotImplementedException("GetBoundingBox() needs to implement for " + Enum.GetName(typeof(ProjectionTypeMap), ProjectionType));
            }

            return aabs;
        }

        public override double GetPixelSizeLevel0(double earthSize)
        {
            // Mercator divides the earth size by the tile size, and ETRS89 returns the stored
            // value unchanged.
            switch (ProjectionType)
            {
                case ProjectionTypeMap.Mercator:
                    return earthSize / TileSize; // Google-mercator (zoom=0 = whole world)
                case ProjectionTypeMap.CRS84:
                    // CRS84 scales the stored size against the half-extent emax into the degree
                    // value E. It then applies 2·atan(exp(E·π/180)) − π/2 in degrees, which for
                    // small E gives a result close to E.
                    double emax = 20037508.342789244;
                    double E = (PixelSizeLevel0 / emax) * 180.0;
                    return 180.0 / Math.PI * (2 * Math.Atan(Math.Exp(E * Math.PI / 180.0)) - Math.PI / 2.0);
                case ProjectionTypeMap.ETRS89:
                    return PixelSizeLevel0;
                default:
                    throw new NotImplementedException("GetPixelSizeLevel0() needs to implement for " + Enum.GetName(typeof(ProjectionTypeMap), ProjectionType));
            }
        }

        /// <summary>
        /// Rows come from y and columns from x. Example: with
        /// ".../{TileMatrix}/{TileRow}/{TileCol}.png", x=5, y=3 and level 2 give ".../2/3/5.png".
        /// Without placeholders, "&amp;tilematrix=2&amp;tilerow=3&amp;tilecol=5" is appended, which
        /// needs BaseURL to already hold a query string.
        /// </summary>
        public override string GetUrl(int x, int y, int level)
        {
            var res = BaseURL;
            if (_isParameterBased)
            {
                res = res.Replace("{TileMatrix}", level.ToString());
                res = res.Replace("{TileRow}", y.ToString());
                res = res.Replace("{TileCol}", x.ToString());
            }
            else
            {
                res += $"&tilematrix={level}&tilerow={y}&tilecol={x}";
            }

            return res;
        }

        public override int GetZone()
        {
            return Zone;
        }
    }
}
