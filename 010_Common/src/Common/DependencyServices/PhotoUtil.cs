using Common.Models;
using Common.Utilities;

namespace Common.DependencyServices
{
    /// <summary>
    /// Photo settings of the app, and the platform's photo service (<see cref="IPhotoUtil"/>) for
    /// shared code.
    /// </summary>
    public static class PhotoUtil
    {
        const string AutoSaveToAlbumKey = "AutoSaveToAlbumEnabled";

        /// <summary>
        /// When on, photos taken in the app are saved to the device's album as well.
        /// </summary>
        public static bool AutoSaveToAlbumEnabled
        {
            get => AppSettings.GetBoolean(AutoSaveToAlbumKey);
            set => AppSettings.SetBoolean(AutoSaveToAlbumKey, value);
        }

        /// <summary>
        /// A photo file made from image bytes by the platform's photo service.
        /// </summary>
        public static PhotoFile CreatePhotoFile(byte[] imageBytes, FileType imageFormat = FileType.Jpeg, byte[] imageBytesOriginal = null)
        {
            return DependencyServiceFactory.PhotoUtil.CreatePhotoFile(imageBytes, imageFormat, imageBytesOriginal);
        }
    }
}
