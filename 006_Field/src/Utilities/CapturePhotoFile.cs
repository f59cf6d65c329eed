/*
 * Holds one captured photo or 360 image for display, with its ID, type, image and thumbnail
 * locations and creation date, plus flags derived from them.
 */
using System;
using Common.Utilities;
using Field.Service;

namespace Field.Utilities
{
    public class CapturePhotoFile
    {
        /// <summary>
        /// Each instance starts with a fresh GUID, and the setter ignores null or blank values, so
        /// Guid is never empty.
        /// </summary>
        private string _Guid = System.Guid.NewGuid().ToString();

        public int ID { get; set; }

        public CaptureTypeEnum Type { get; set; }

        public string ImageURL { get; set; }

        public string ThumbnailURL { get; set; }

        public DateTime CreationDate { get; set; }

        public string Guid
        {
            get => _Guid;
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _Guid = value;
                }
            }
        }

        /// <summary>
        /// ImageURL is either a valid URL or a local file path.
        /// </summary>
        public bool IsRemoteFile => UrlUtilities.IsValidUrl(ImageURL);

        /// <summary>
        /// ID 0 marks an item with no ID yet; the gallery labels such items "new".
        /// </summary>
        public bool IsNew => ID == 0;

        public bool HasThumbnail => !string.IsNullOrWhiteSpace(ThumbnailURL);
    }
}
