namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// Filled faces: positions with the index of their colour/depth table entry, and triangle
    /// indices; QuadVertexCount vertices form the quads of the mesh.
    /// </summary>
    public class FaceMesh : MeshBase
    {
        public StreamedDataSet PositionsAndTableIndices { get; set; }
        public StreamedDataSet Indices { get; set; }
        public uint QuadVertexCount { get; set; }
    }
}
