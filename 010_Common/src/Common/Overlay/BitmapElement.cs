using Common.DependencyServices;
using RalsaRo.Geometry2D;

namespace Common.Overlay
{
    /// <summary>
    /// One bitmap of a BitmapOverlayElement: its map position, its size in pixels, and the
    /// screen quad the renderer last placed it in.
    /// </summary>
    public class BitmapElement
    {
        public int ID { get; set; }
        public Double2 Position { get; set; }
        public Double2 Size { get; set; }
        public Texture Texture { get; set; }
        public bool Visible { get; set; } = true;
        public TexturedQuad TexturedQuad { get; set; }
    }
}
