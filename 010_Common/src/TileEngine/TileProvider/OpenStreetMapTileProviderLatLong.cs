using Common.Models;

namespace TileEngine.TileProvider
{
    /// <summary>
    /// Street-map tiles addressed by latitude and longitude; laid out like MapTilerTileProvider.
    /// </summary>
    public class OpenStreetMapTileProviderLatLong : MapTilerTileProvider
    {
        public OpenStreetMapTileProviderLatLong(MapTypeBase mapType) : base(mapType)
        {
        }
    }
}
