using System;
using Common.DependencyServices;
using Common.Resources;
using Common.Overlay;
using RalsaRo.Geometry2D;

namespace Field.Controls
{
    public partial class DrawingTileMapView
    {
        /// <summary>
        /// Creates the overlay that holds the marker bitmaps on first use, with the markers'
        /// textures (GetTexture); later calls keep it. The marker images are not in the first
        /// commit, so each marker is a placeholder texture of its size.
        /// </summary>
        private void SetupBitmapOverlay()
        {
            if (BitmapOverlay != null)
            {
                return;
            }

            foreach (ResourceManager.Type type in Enum.GetValues(typeof(ResourceManager.Type)))
            {
                var size = ResourceManager.GetTextureSize(type);
                textures[type] = Texture.CreatePlaceHolderTexture(size, size, ResourceManager.GetResource(type));
            }

            BitmapOverlay = new BitmapOverlayElement(TileProvider)
            {
                Origin = Double2.Zero
            };
            AddOverlayElement(BitmapOverlay);
        }
    }
}
