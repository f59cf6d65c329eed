using System;
using System.IO;

namespace BimServer.Rendering
{
    /// <summary>
    /// One buffer of a node's geometry as it lies in a model file: Size bytes at Offset in File,
    /// holding Count elements. The renderer reads it when it uploads the node to the GPU.
    /// </summary>
    public class DataSet
    {
        public string File { get; set; }
        public long Offset { get; set; }
        public int Size { get; set; }
        public int Count { get; set; }

        public byte[] ReadBytes()
        {
            var bytes = new byte[Size];
            using (var f = System.IO.File.OpenRead(File))
            {
                f.Seek(Offset, SeekOrigin.Begin);
                int read = 0;
                while (read < Size)
                {
                    int n = f.Read(bytes, read, Size - read);
                    if (n <= 0)
                    {
                        throw new EndOfStreamException($"{File} ends before byte {Offset + Size}");
                    }
                    read += n;
                }
            }
            return bytes;
        }

        /// <summary>
        /// The buffer as 32-bit little-endian integers.
        /// </summary>
        public int[] ReadIndices()
        {
            var bytes = ReadBytes();
            var values = new int[bytes.Length / 4];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * 4);
            return values;
        }

        /// <summary>
        /// The buffer as 16-bit unsigned indices.
        /// </summary>
        public ushort[] ReadShortIndices()
        {
            var bytes = ReadBytes();
            var values = new ushort[bytes.Length / 2];
            Buffer.BlockCopy(bytes, 0, values, 0, values.Length * 2);
            return values;
        }
    }
}
