using RalsaRo.Geometry3D;

namespace Common.DependencyServices
{
    /// <summary>
    /// A 3D mesh drawn as is (no index buffer): triangles, lines or points in colour Color
    /// (0xRRGGBB with alpha in the top byte), optionally textured, with the texture repeating when
    /// its coordinates leave 0..1 and RepeatTexture is set.
    /// </summary>
    public class Mesh3D
    {
        public enum PrimitiveTopology
        {
            TriangleList,
            LineList,
            PointList
        }

        public Float3[] Vertices { get; set; }
        public Float2[] TextureCoords { get; set; }
        public Texture Texture { get; set; }
        public bool RepeatTexture { get; set; }
        public uint Color { get; set; } = 0xFFFFFFFF;
        public float LineWidth { get; set; } = 1;
        public PrimitiveTopology Topology { get; set; }
    }
}
