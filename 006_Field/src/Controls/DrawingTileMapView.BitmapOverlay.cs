using Common.Overlay;
using RalsaRo.Geometry2D;

namespace Field.Controls
{
    public partial class DrawingTileMapView
    {
        /// <summary>
        /// Creates the overlay that holds the marker bitmaps on first use; later calls keep it.
        /// </summary>
        private void SetupBitmapOverlay()
        {
            if (BitmapOverlay != null)
            {
                return;
            }

            BitmapOverlay = new BitmapOverlayElement(TileProvider)
            {
                Origin = Double2.Zero
            };
            AddOverlayElement(BitmapOverlay);
        }
    }
}
