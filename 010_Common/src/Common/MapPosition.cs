using RalsaRo.Geometry2D;

namespace Common
{
    /// <summary>
    /// A view of a map: the map-space point in the middle and the zoom level.
    /// </summary>
    public class MapPosition
    {
        public Double2 Center { get; set; }
        public double ZoomLevel { get; set; }

        public MapPosition()
        {
        }

        public MapPosition(Double2 center, double zoomLevel)
        {
            Center = center;
            ZoomLevel = zoomLevel;
        }
    }
}
