using RalsaRo.Geometry2D;
using TileEngine.TileProvider;

namespace Common.Overlay
{
    /// <summary>
    /// Something drawn on top of the tiles, in the map space of its tile provider. Depth orders
    /// overlays: a larger depth is drawn on top.
    /// </summary>
    public abstract class OverlayElementBase
    {
        protected OverlayElementBase(TileProviderBase tileProvider)
        {
            TileProvider = tileProvider;
        }

        public TileProviderBase TileProvider { get; set; }

        public bool Visible { get; set; } = true;

        public float Depth { get; set; }

        public OverlayElementType OverlayElementType { get; set; }

        /// <summary>
        /// When set, the element keeps its size in map space as the view zooms (it grows on screen);
        /// otherwise it keeps its size on screen.
        /// </summary>
        public bool ScaleWithZoom { get; set; }

        /// <summary>
        /// Where the element's coordinates are measured from in map space.
        /// </summary>
        public Double2 Origin { get; set; }

        /// <summary>
        /// Raised by the renderer side when the element's meshes must be built again.
        /// </summary>
        public bool IsDirty { get; set; } = true;

        /// <summary>
        /// Map units per screen pixel at the provider's deepest zoom level; used to turn a pixel
        /// tolerance into map space.
        /// </summary>
        protected double MapUnitsPerPixel
        {
            get
            {
                if (TileProvider == null)
                {
                    return 1;
                }
                return TileProvider.PixelSizeLevel0 / System.Math.Pow(2, TileProvider.MaxZoomLevel);
            }
        }
    }
}
