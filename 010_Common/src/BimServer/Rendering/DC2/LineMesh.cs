namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// Line segments: pairs of positions with the index of their colour/depth table entry.
    /// </summary>
    public class LineMesh : MeshBase
    {
        public StreamedDataSet PositionsAndTableIndices { get; set; }
    }
}
