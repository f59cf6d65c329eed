using System.Collections.Generic;

namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// Meshes sharing one colour and depth table, indexed by the meshes' table indices.
    /// </summary>
    public class MeshGroup
    {
        public StreamedDataSet Colors { get; set; }
        public StreamedDataSet Depths { get; set; }
        public IDC2GPU GPUTables { get; set; }
        public List<FaceMesh> FaceMeshes { get; set; } = new List<FaceMesh>();
        public List<LineMesh> LineMeshes { get; set; } = new List<LineMesh>();
        public List<TextureMesh> TextureMeshes { get; set; } = new List<TextureMesh>();
    }
}
