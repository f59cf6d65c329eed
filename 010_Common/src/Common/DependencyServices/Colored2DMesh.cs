using RalsaRo.Geometry3D;

namespace Common.DependencyServices
{
    /// <summary>
    /// The CPU side of a 2D mesh, as an overlay builds it: vertices (x, y, depth), texture
    /// coordinates, and for meshes without vertex attributes (circles, polylines) the per-item
    /// Offsets and the indices where a closed path returns to its start.
    /// </summary>
    public class Colored2DMesh : Colored2DMeshBase
    {
        public Float3[] TriangleVertices { get; set; }
        public Float2[] TextureCoords { get; set; }
        public Float2[] Offsets { get; set; }
        public int[] ClosePathIndices { get; set; }
        public bool HasNoVertexAttributes { get; set; }
    }
}
