using System.Collections.Generic;
using System.Linq;
using Common.DependencyServices;
using RalsaRo.Geometry2D;
using TileEngine.TileProvider;

namespace Common.Overlay
{
    /// <summary>
    /// Bitmaps (markers) of a fixed screen size at map positions. Each bitmap has an ID so it can be
    /// hidden, shown or removed again; several bitmaps may share one ID.
    /// </summary>
    public class BitmapOverlayElement : OverlayElementBase
    {
        public List<BitmapElement> Bitmaps { get; } = new List<BitmapElement>();

        public BitmapOverlayElement(TileProviderBase tileProvider) : base(tileProvider)
        {
        }

        public BitmapElement AddBitmap(Double2 position, Texture texture, Double2 size, int id)
        {
            var element = new BitmapElement { Position = position, Texture = texture, Size = size, ID = id };
            Bitmaps.Add(element);
            IsDirty = true;
            return element;
        }

        public void RemoveBitmap(int id)
        {
            Bitmaps.RemoveAll(b => b.ID == id);
            IsDirty = true;
        }

        public void ShowBitmap(int id)
        {
            SetVisible(id, true);
        }

        public void HideBitmap(int id)
        {
            SetVisible(id, false);
        }

        void SetVisible(int id, bool visible)
        {
            foreach (var bitmap in Bitmaps.Where(b => b.ID == id))
            {
                bitmap.Visible = visible;
            }
            IsDirty = true;
        }
    }
}
