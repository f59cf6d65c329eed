namespace Common.Utilities
{
    /// <summary>
    /// The kind of a file, as told by its extension (<see cref="FileUtilities.GetFileType"/>).
    /// Several names stand for the same kind: a photo is an image, and JPEG is the image format
    /// photos are written in.
    /// </summary>
    public enum FileType
    {
        Unknown = 0,

        /// <summary>An image that carries metadata (JPEG).</summary>
        Image = 1,
        Photo = Image,
        ImageFile = Image,
        Jpeg = Image,
        Jpg = Image,
        JPEG = Image,
        IMAGE_JPG = Image,

        /// <summary>An image with no EXIF metadata (PNG, BMP, ...).</summary>
        ImageNoMetadataSupport = 2,
        Png = ImageNoMetadataSupport,

        AnimatedImage = 3,
        Gif = AnimatedImage,

        Pdf = 4,
        PDF = Pdf,

        Video = 5,
        Vector = 6,
        Drawing = 7,
        Document = 8,
    }
}
