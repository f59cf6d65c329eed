namespace Common.Models
{
    /// <summary>
    /// Projection of a map's tiles. The values follow the service's projection types: 1 web
    /// mercator, 2 metric grid (ETRS89/UTM), 3 longitude-latitude degrees (CRS84).
    /// </summary>
    public enum ProjectionTypeMap
    {
        Mercator = 1,
        ETRS89 = 2,
        CRS84 = 3
    }
}
