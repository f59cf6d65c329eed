using System;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;

namespace Common.DependencyServices
{
    /// <summary>
    /// A flat coloured mesh of the 2D view: triangles, lines or points, in colour Color (a border
    /// in BorderColor for circles), optionally textured (SdfMesh: a signed-distance font texture),
    /// placed by Transform; Depth orders it against other meshes. ClipSize is the size of one
    /// circle (or, for lines, the node count and line thickness).
    /// </summary>
    public abstract class Colored2DMeshBase : IDisposable
    {
        public enum PrimitiveTopology
        {
            Triangle,
            Line,
            Point
        }

        public uint Color { get; set; }
        public uint BorderColor { get; set; }
        public Texture Texture { get; set; }
        public bool SdfMesh { get; set; }
        public float LineWidth { get; set; } = 1;
        public float Depth { get; set; }
        public PrimitiveTopology Topology { get; set; }
        public Float3x3? Transform { get; set; }
        public Float2 ClipSize { get; set; }

        public virtual void Dispose()
        {
        }
    }
}
