using System;
using System.Collections.ObjectModel;
using System.IO;
using Common.Utilities;

namespace Common.Models
{
    /// <summary>
    /// A photo attachment. OriginalPath is the photo as taken, EditedImagePath the photo with its
    /// marks (PhotoShapes) drawn in; the *Temp paths hold the copy being edited until it is kept.
    /// </summary>
    public class PhotoFile : DocumentFile
    {
        public string EditedImagePath { get; set; }

        public string EditedImagePathTemp { get; set; }

        public string ThumbnailImagePathTemp { get; set; }

        /// <summary>
        /// The folder a photo created on the device lives in.
        /// </summary>
        public string PhotoFolderPath { get; set; }

        public ImageQuality ImageQuality { get; set; } = ImageQuality.Low;

        public ObservableCollection<BaseShape> PhotoShapes { get; set; } = new ObservableCollection<BaseShape>();

        /// <summary>
        /// Set when the photo or its marks were edited since it was attached.
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// The (UTC) time the photo was taken, from its metadata ("DateTimeOriginal").
        /// </summary>
        public DateTime? OriginalDateTimeUTC
        {
            get
            {
                if (Metadata == null)
                    return null;
                foreach (var entry in Metadata)
                {
                    if (entry.Key == "DateTimeOriginal" && !string.IsNullOrEmpty(entry.Value))
                    {
                        if (DateTime.TryParseExact(entry.Value, new[] { "yyyy:MM:dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "o" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out DateTime value))
                            return value.ToUniversalTime();
                    }
                }
                return null;
            }
        }

        public PhotoFile()
        {
        }

        public PhotoFile(string originalPath, string editedImagePath, string thumbnailPath = null, ObservableCollection<BaseShape> photoShapes = null)
        {
            OriginalPath = originalPath;
            EditedImagePath = editedImagePath;
            ThumbnailPath = thumbnailPath ?? editedImagePath;
            EditedImagePathTemp = editedImagePath;
            ThumbnailImagePathTemp = ThumbnailPath;
            if (photoShapes != null)
                PhotoShapes = photoShapes;
        }

        /// <summary>
        /// A photo with fresh file paths in a new folder under rootFolder; no files are written.
        /// </summary>
        public static PhotoFile CreateEmpty(string rootFolder, FileType imageType)
        {
            var guid = System.Guid.NewGuid().ToString();
            var extension = imageType == FileType.ImageNoMetadataSupport ? ".png" : ".jpg";
            var folder = Path.Combine(rootFolder, "Photos", guid);
            return new PhotoFile
            {
                Guid = guid,
                PhotoFolderPath = folder,
                OriginalPath = Path.Combine(folder, "original" + extension),
                EditedImagePath = Path.Combine(folder, "edited" + extension),
                EditedImagePathTemp = Path.Combine(folder, "edited_temp" + extension),
                ThumbnailPath = Path.Combine(folder, "thumbnail" + extension),
                ThumbnailImagePathTemp = Path.Combine(folder, "thumbnail_temp" + extension),
                IsEditable = true,
                IsDeletable = true
            };
        }
    }
}
