// Stands in for ExifLib's JpegInfo: what ExifReader.ReadJpeg found in a JPEG.
namespace ExifLib
{
    public class JpegInfo
    {
        public bool IsValid { get; set; }
        public long FileSize { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ExifOrientation Orientation { get; set; }
        /// <summary>EXIF DateTime as written ("yyyy:MM:dd HH:mm:ss"), or null.</summary>
        public string DateTime { get; set; }
        /// <summary>EXIF DateTimeOriginal as written ("yyyy:MM:dd HH:mm:ss"), or null.</summary>
        public string DateTimeOriginal { get; set; }
    }
}
