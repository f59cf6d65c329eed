using Common.Models;

namespace Common.Utilities
{
    /// <summary>
    /// Sizes and JPEG quality of the photos the app stores: a photo is scaled to fit a square of
    /// <see cref="GetQuadraticPhotoSideLength"/> pixels, its thumbnail one of
    /// <see cref="QuadraticThumbnailSideLength"/> dp.
    /// </summary>
    public static class PhotoFileConfiguration
    {
        public const int QuadraticThumbnailSideLength = 120;

        public static int GetQuadraticPhotoSideLength(ImageQuality quality)
        {
            return quality == ImageQuality.High ? 4096 : quality == ImageQuality.Normal ? 3072 : 2048;
        }

        /// <summary>
        /// The JPEG quality (0-100).
        /// </summary>
        public static int GetJpegCompression(ImageQuality quality)
        {
            return quality == ImageQuality.High ? 90 : quality == ImageQuality.Normal ? 85 : 75;
        }
    }
}
