namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// A glyph drawn at many places: Instances holds a position and table index per instance.
    /// </summary>
    public class InstancedGlyphMesh : MeshBase
    {
        public GlyphMesh GlyphMesh { get; set; }
        public StreamedDataSet Instances { get; set; }
    }
}
