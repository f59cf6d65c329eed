/*
 * Builds tile URLs for a custom map service, splitting the data URL once into its path and its
 * query so the query can be appended after the tile path.
 */
namespace Field.Models
{
    using Common.Models;
    using Field.Service;
    using System;

    public class CustomMapType : MapTypeBase
    {
        private readonly string BaseURLWithoutQuery;
        private readonly string Query;

        public CustomMapType(APP_CustomMapType customMapType)
        {
            BaseURL = customMapType.DataURL;
            TileSize = customMapType.TileSize;
            ProjectionType = (ProjectionTypeMap)customMapType.ProjectionType;
            var uri = new Uri(BaseURL);
            BaseURLWithoutQuery = uri.GetLeftPart(UriPartial.Path);
            Query = uri.Query;
        }

        public override string GetUrl(int x, int y, int level)
        {
            // Example: path P, query "?q", tile size 256, level 3, x 5, y 7 give
            // "P/tiles/256/3/5/7?q".
            return $"{BaseURLWithoutQuery}/tiles/{TileSize}/{level}/{x}/{y}" + Query;
        }
    }
}
