// Part of the FFImageLoading stand-in: a decoded image, RGBA with 4 bytes a pixel, row by row.
namespace FFImageLoading.Work
{
    public class BitmapData
    {
        public BitmapData(int width, int height, byte[] rgba)
        {
            Width = width;
            Height = height;
            Rgba = rgba;
        }

        public int Width { get; }
        public int Height { get; }
        public byte[] Rgba { get; }
    }
}
