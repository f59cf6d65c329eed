/*
 * Platform photo services: creating PhotoFile objects from bytes, picking photos, reading metadata
 * and pixels, checking camera and gallery access, and compressing images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Models;
using Common.Utilities;

namespace Common.DependencyServices
{
    /// <summary>
    /// Photo creation, picking and compression that each platform head implements (Android:
    /// PhotoUtil_Android).
    /// </summary>
    public interface IPhotoUtil
    {
        PhotoFile Create2D3DDrawingPhotoFile(byte[] tileViewScreenshotBytes, byte[] cubeViewScreenshotBytes, bool isScreenHorizontalLayout);
        PhotoFile CreateTransparentPhotoFile(int width, int height);
        PhotoFile CreatePhotoFile(byte[] imageBytes, FileType imageFormat = FileType.Jpeg, byte[] imageBytesOriginal = null);
        /// <summary>
        /// The pickers report through a callback rather than a Task; by default they allow up to 20
        /// photos at low quality.
        /// </summary>
        void ShowPhotoPicker(Action<List<PhotoFile>> completeHandler, ImageQuality imageQuality = ImageQuality.Low, int selectionLimit = 20);
        void Show360PhotoPicker(Action<List<Photo360>> completeHandler);
        List<KeyValuePair<string, string>> GetMetadata(Stream photoStream);
        Task<bool> HasCameraPermission();
        Task<bool> HasPhotoGalleryPermission();
        string GetApplicationSettingsURL();
        string GetImagePath(byte[] bytes);
        bool IsCameraAvailableForDevice();
        Xamarin.Forms.Color GetPixelColor(object heightBitmap, int x, int y);
        /// <summary>
        /// The height map is returned as an object and passed back as it is to GetPixelColor.
        /// </summary>
        object GetHeightMap(string filePath);
        byte[] CompressPhotoByResizing(byte[] bytes, int maxBytes);
    }
}
