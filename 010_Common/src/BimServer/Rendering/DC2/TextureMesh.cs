using System.IO;

namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// An image placed in the drawing: a textured mesh and the encoded image.
    /// </summary>
    public class TextureMesh : MeshBase
    {
        public StreamedDataSet Positions { get; set; }
        public StreamedDataSet Indices { get; set; }
        public StreamedDataSet TexCoords { get; set; }
        public Stream TextureStream { get; set; }
    }
}
