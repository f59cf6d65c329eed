// Stands in for ExifLib's ExifReader: reads a JPEG's EXIF (IFD0 and the Exif sub-IFD) through MetadataExtractor.
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Jpeg;

namespace ExifLib
{
    /// <summary>
    /// Reads the stream with MetadataExtractor and copies into a JpegInfo the JPEG's width and
    /// height, IFD0's orientation and DateTime, and the Exif sub-IFD's DateTimeOriginal, with the
    /// text trimmed of NULs and spaces. A JPEG or image processing exception returns IsValid false
    /// instead of throwing.
    /// </summary>
    public static class ExifReader
    {
        /// <summary>
        /// Reads the JPEG from the stream's current position. A stream that holds no JPEG gives a
        /// JpegInfo with IsValid false.
        /// </summary>
        public static JpegInfo ReadJpeg(Stream stream)
        {
            var info = new JpegInfo();
            try
            {
                var start = stream.CanSeek ? stream.Position : 0;
                var directories = JpegMetadataReader.ReadMetadata(stream);
                if (stream.CanSeek)
                    info.FileSize = stream.Length - start;

                var jpeg = directories.OfType<JpegDirectory>().FirstOrDefault();
                if (jpeg != null)
                {
                    info.IsValid = true;
                    info.Width = jpeg.GetImageWidth();
                    info.Height = jpeg.GetImageHeight();
                }

                var ifd0 = directories.OfType<ExifIfd0Directory>().FirstOrDefault();
                if (ifd0 != null)
                {
                    if (ifd0.TryGetInt32(ExifDirectoryBase.TagOrientation, out var orientation))
                        info.Orientation = (ExifOrientation)orientation;
                    info.DateTime = ifd0.GetString(ExifDirectoryBase.TagDateTime)?.Trim('\0', ' ');
                }

                var subIfd = directories.OfType<ExifSubIfdDirectory>().FirstOrDefault();
                if (subIfd != null)
                    info.DateTimeOriginal = subIfd.GetString(ExifDirectoryBase.TagDateTimeOriginal)?.Trim('\0', ' ');
            }
            catch (JpegProcessingException)
            {
                info.IsValid = false;
            }
            catch (ImageProcessingException)
            {
                info.IsValid = false;
            }
            return info;
        }
    }
}
