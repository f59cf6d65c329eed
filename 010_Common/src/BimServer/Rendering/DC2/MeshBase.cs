using RalsaRo.Geometry3D;

namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// A mesh of a vector drawing. Its coordinates are scaled by Scale and placed in the drawing
    /// by OffsetTransform.
    /// </summary>
    public abstract class MeshBase
    {
        public IDC2GPU GPUBuffers { get; set; }
        public Double4x4 OffsetTransform { get; set; }
        public float Scale { get; set; } = 1;
    }
}
