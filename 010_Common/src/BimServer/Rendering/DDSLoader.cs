/*
 * Loads an uncompressed DDS image into memory in two steps. LoadDDS opens the file and clears the
 * per-thread error. Read then validates the header, maps the pixel flags and bit count to one of
 * three layouts, and reads exactly one block of width × height × depth × bytes-per-pixel bytes.
 * Callers should read error on the same thread directly after a null result.
 */
using System;
using System.IO;

namespace BimServer.Rendering
{
    /// <summary>
    /// Reads uncompressed DDS images (2D or volume): one-byte alpha or luminance, or 32-bit RGBA.
    /// On failure LoadDDS returns null and error says why.
    /// </summary>
    public static class DDSLoader
    {
        public enum TextureFormat
        {
            GL_ALPHA,
            GL_LUMINANCE,
            GL_RGBA
        }

        public class DDSImage
        {
            public int Width { get; set; }
            public int Height { get; set; }
            public int Depth { get; set; }
            public TextureFormat Format { get; set; }
            public byte[] Data { get; set; }
        }

        const uint Magic = 0x20534444; // "DDS "
        const uint DDPF_ALPHA = 0x2;
        const uint DDPF_RGB = 0x40;
        const uint DDPF_LUMINANCE = 0x20000;
        const uint DDPF_FOURCC = 0x4;
        const uint DDSD_DEPTH = 0x800000;

        /// <summary>
        /// Each thread sees only the message from its own last call; because LoadDDS clears it
        /// first, it is null after a successful load.
        /// </summary>
        [ThreadStatic]
        public static string error;

        public static DDSImage LoadDDS(string filename)
        {
            error = null;
            // Only I/O and access errors are caught and reported through error; any other
            // exception from opening or reading reaches the caller.
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(filename)))
                {
                    return Read(reader);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = e.Message;
                return null;
            }
        }

        static DDSImage Read(BinaryReader reader)
        {
            // Files under 128 bytes are rejected before any read, so the header reads that follow
            // cannot run past the end of the stream.
            if (reader.BaseStream.Length < 128 || reader.ReadUInt32() != Magic || reader.ReadUInt32() != 124)
            {
                error = "Not a DDS file";
                return null;
            }

            uint flags = reader.ReadUInt32();
            int height = reader.ReadInt32();
            int width = reader.ReadInt32();
            reader.ReadUInt32(); // pitch or linear size
            int depth = reader.ReadInt32();
            reader.BaseStream.Seek(4 + 76, SeekOrigin.Begin); // to the pixel format

            reader.ReadUInt32(); // pixel format size
            uint pixelFlags = reader.ReadUInt32();
            reader.ReadUInt32(); // four CC
            uint bitCount = reader.ReadUInt32();
            reader.BaseStream.Seek(128, SeekOrigin.Begin);

            // Block-compressed data, marked by the FourCC flag, is refused before the layout
            // checks.
            if ((pixelFlags & DDPF_FOURCC) != 0)
            {
                error = "Compressed DDS images are not supported";
                return null;
            }

            TextureFormat format;
            int bytesPerPixel;
            // The checks run in this order, and only 32-bit RGB, 8-bit luminance and 8-bit alpha
            // pass, so a 24-bit RGB file is rejected.
            if ((pixelFlags & DDPF_RGB) != 0 && bitCount == 32)
            {
                format = TextureFormat.GL_RGBA;
                bytesPerPixel = 4;
            }
            else if ((pixelFlags & DDPF_LUMINANCE) != 0 && bitCount == 8)
            {
                format = TextureFormat.GL_LUMINANCE;
                bytesPerPixel = 1;
            }
            else if ((pixelFlags & DDPF_ALPHA) != 0 && bitCount == 8)
            {
                format = TextureFormat.GL_ALPHA;
                bytesPerPixel = 1;
            }
            else
            {
                error = "Unsupported DDS pixel format";
                return null;
            }

            // The stored depth is used only when the depth flag is set, and never below 1.
            // Example: a 4×2 RGBA image without the flag needs 4*2*1*4 = 32 bytes.
            depth = (flags & DDSD_DEPTH) != 0 ? Math.Max(1, depth) : 1;
            long size = (long)width * height * depth * bytesPerPixel;
            // Only this first block is read and any bytes after it are left unread; a short read
            // means the file was cut off.
            var data = reader.ReadBytes((int)size);
            if (data.Length != size)
            {
                error = "The DDS file is truncated";
                return null;
            }
            return new DDSImage { Width = width, Height = height, Depth = depth, Format = format, Data = data };
        }
    }
}
