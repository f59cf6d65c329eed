using Common.DependencyServices;
using RalsaRo.Geometry2D;

namespace Common.Overlay
{
    /// <summary>
    /// A textured square at a map position: Size in pixels, TextureScale how many times the
    /// texture repeats across it, Angle its rotation in radians.
    /// </summary>
    public class TexturedMeshElement
    {
        public Double2 Position { get; set; }
        public Double2 Size { get; set; }
        public Double2 TextureScale { get; set; }
        public float Angle { get; set; }
        public Texture Texture { get; set; }
        public bool ToBeDrawn { get; set; } = true;

        /// <summary>
        /// The GPU mesh built by the renderer.
        /// </summary>
        public object TriangleMesh { get; set; }
    }
}
