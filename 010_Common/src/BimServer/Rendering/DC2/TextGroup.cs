using System.Collections.Generic;

namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// Text drawn as glyph instances, with a colour, depth and scaled rotation per instance.
    /// </summary>
    public class TextGroup
    {
        public StreamedDataSet Colors { get; set; }
        public StreamedDataSet Depths { get; set; }
        public StreamedDataSet ScaledRotations { get; set; }
        public IDC2GPU GPUTables { get; set; }
        public List<InstancedGlyphMesh> InstanceMeshes { get; set; } = new List<InstancedGlyphMesh>();
    }
}
