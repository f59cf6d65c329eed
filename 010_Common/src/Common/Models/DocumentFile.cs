using System;
using System.Collections.Generic;
using System.IO;
using Common.Utilities;

namespace Common.Models
{
    /// <summary>
    /// A file attached to a registration: a local file (OriginalPath is a path) or one on the
    /// server (OriginalPath is a URL). Data carries whatever the attachment came from.
    /// </summary>
    public class DocumentFile
    {
        /// <summary>
        /// Where temporary copies of documents are written.
        /// </summary>
        public static string DocumentFileTempDirectoryPath => Path.Combine(Path.GetTempPath(), "DocumentFiles");

        public string Guid { get; set; } = System.Guid.NewGuid().ToString();

        public string OriginalPath { get; set; }

        public string ThumbnailPath { get; set; }

        public string Caption { get; set; }

        public object Data { get; set; }

        public bool IsEditable { get; set; }

        public bool IsDeletable { get; set; }

        /// <summary>
        /// An image drawn over the thumbnail (e.g. the file store mark); null for none.
        /// </summary>
        public string OverlayImage { get; set; }

        public List<KeyValuePair<string, string>> Metadata { get; set; }

        byte[] _fileBytes;

        /// <summary>
        /// The file's content; read from OriginalPath on first use when it is a local file.
        /// </summary>
        public byte[] FileBytes
        {
            get
            {
                if (_fileBytes == null && !IsRemoteFile && !string.IsNullOrEmpty(OriginalPath) && File.Exists(OriginalPath))
                    _fileBytes = File.ReadAllBytes(OriginalPath);
                return _fileBytes;
            }
            set { _fileBytes = value; }
        }

        public bool IsRemoteFile => OriginalPath != null && (OriginalPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || OriginalPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The extension with its dot (".pdf"), taken from OriginalPath; "" when there is none.
        /// </summary>
        public string FileExtension => FileUtilities.GetExtension(OriginalPath) is string ext && ext.Length > 0 ? "." + ext.TrimStart('.') : "";

        public string FileExtensionWithoutDot => FileExtension.TrimStart('.');

        public bool IsImage
        {
            get
            {
                var type = FileExtension.GetFileTypeFromExtension();
                return type == FileType.Image || type == FileType.ImageNoMetadataSupport || type == FileType.AnimatedImage;
            }
        }

        public bool ShowOverlayImage => !string.IsNullOrEmpty(OverlayImage);

        public string GetOverlayImage()
        {
            return OverlayImage;
        }
    }
}
