namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// The shape of one glyph, drawn once per instance; Scale is its size.
    /// </summary>
    public class GlyphMesh
    {
        public StreamedDataSet Positions { get; set; }
        public StreamedDataSet Indices { get; set; }
        public float Scale { get; set; } = 1;
    }
}
