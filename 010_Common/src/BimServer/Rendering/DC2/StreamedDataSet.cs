using System.IO;

namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// A run of Size bytes at Offset in Data holding Count elements of Stride bytes each, read
    /// from the stream when the renderer uploads it.
    /// </summary>
    public class StreamedDataSet
    {
        public Stream Data { get; set; }
        public long Offset { get; set; }
        public int Size { get; set; }
        public int Stride { get; set; }

        public int Count => Stride == 0 ? 0 : Size / Stride;
    }
}
