/*
 * Classifies files by the extension found in a path or URL. GetExtension extracts the extension, a
 * case-insensitive table maps it to a FileType, and a FileType maps on to a coarse FileClass and
 * an icon name. The string overloads chain these steps, so "a/b.JPG" goes jpg → Image →
 * FileClass.Image. A missing or unlisted extension ends as FileType.Unknown and FileClass.Unknown.
 * The remaining helpers format byte counts, list a folder's files, and tell file URLs and local
 * paths apart from other links.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Common.Utilities
{
    public static class FileUtilities
    {
        private const string FileProtocol = "file://";

        /// <summary>
        /// Keys are stored without the dot, and the ignore-case comparer makes "JPG" and "jpg" the
        /// same entry. A key listed twice would make this static initializer throw, which would
        /// break the whole class.
        /// </summary>
        private static readonly Dictionary<string, FileType> s_extensionTypes = new Dictionary<string, FileType>(StringComparer.OrdinalIgnoreCase)
        {
            { "jpg", FileType.Image }, { "jpeg", FileType.Image }, { "jpe", FileType.Image },
            { "png", FileType.ImageNoMetadataSupport }, { "bmp", FileType.ImageNoMetadataSupport },
            { "webp", FileType.ImageNoMetadataSupport }, { "heic", FileType.ImageNoMetadataSupport },
            { "tif", FileType.ImageNoMetadataSupport }, { "tiff", FileType.ImageNoMetadataSupport },
            { "gif", FileType.AnimatedImage },
            { "pdf", FileType.Pdf },
            { "mp4", FileType.Video }, { "mov", FileType.Video }, { "m4v", FileType.Video },
            { "avi", FileType.Video }, { "3gp", FileType.Video }, { "mkv", FileType.Video },
            { "svg", FileType.Vector },
            { "dwg", FileType.Drawing }, { "dxf", FileType.Drawing }, { "ifc", FileType.Drawing },
            { "doc", FileType.Document }, { "docx", FileType.Document }, { "xls", FileType.Document },
            { "xlsx", FileType.Document }, { "ppt", FileType.Document }, { "pptx", FileType.Document },
            { "txt", FileType.Document }, { "csv", FileType.Document }, { "rtf", FileType.Document },
            { "odt", FileType.Document }, { "ods", FileType.Document }, { "zip", FileType.Document },
        };

        /// <summary>
        /// The extension of a path or URL without the dot, lower case; a query string or fragment
        /// is ignored. Empty when there is none.
        /// </summary>
        public static string GetExtension(string pathOrUrl)
        {
            // Null, empty and whitespace-only input yields the empty string rather than throwing.
            if (string.IsNullOrWhiteSpace(pathOrUrl))
                return string.Empty;
            var path = pathOrUrl;
            // The query and fragment are cut first, so a dot inside them cannot be taken for the
            // extension.
            int cut = path.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0)
                path = path.Substring(0, cut);
            int slash = path.LastIndexOfAny(new[] { '/', '\\' });
            int dot = path.LastIndexOf('.');
            // For "dir.v2/photo.JPG?v=1" the cut leaves "dir.v2/photo.JPG", the last dot follows
            // the last slash, and "jpg" comes back. For "dir.v2/readme" the dot lies before the
            // slash, and a name ending in a dot has nothing after it, so both give empty.
            if (dot < 0 || dot < slash || dot == path.Length - 1)
                return string.Empty;
            return path.Substring(dot + 1).ToLowerInvariant();
        }

        /// <summary>
        /// The type for an extension, with or without its dot.
        /// </summary>
        public static FileType GetFileTypeFromExtension(this string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
                return FileType.Unknown;
            // Surrounding spaces and leading dots are dropped, so " .Pdf" finds the pdf entry.
            return s_extensionTypes.TryGetValue(extension.Trim().TrimStart('.'), out var type) ? type : FileType.Unknown;
        }

        public static FileType GetFileType(this string pathOrUrl)
        {
            return GetFileTypeFromExtension(GetExtension(pathOrUrl));
        }

        public static FileClass GetFileClass(this FileType fileType)
        {
            // Types not listed here, FileType.Unknown among them, fall to FileClass.Unknown.
            switch (fileType)
            {
                case FileType.Image:
                case FileType.ImageNoMetadataSupport:
                case FileType.AnimatedImage:
                    return FileClass.Image;
                case FileType.Video:
                    return FileClass.Video;
                case FileType.Pdf:
                    return FileClass.PDF;
                case FileType.Vector:
                case FileType.Drawing:
                case FileType.Document:
                    return FileClass.Document;
                default:
                    return FileClass.Unknown;
            }
        }

        public static FileClass GetFileClass(this string pathOrUrl)
        {
            return GetFileClass(GetFileType(pathOrUrl));
        }

        /// <summary>
        /// The name of the icon image shown for a file of the type.
        /// </summary>
        public static string GetFileIcon(this FileType fileType)
        {
            switch (fileType)
            {
                case FileType.Image:
                case FileType.ImageNoMetadataSupport:
                case FileType.AnimatedImage:
                    return "FileImage.png";
                case FileType.Pdf:
                    return "FilePdf.png";
                case FileType.Video:
                    return "FileVideo.png";
                case FileType.Vector:
                case FileType.Drawing:
                    return "FileDrawing.png";
                // Unknown types also get the document icon, even though GetFileClass returns
                // Unknown for them.
                default:
                    return "FileDocument.png";
            }
        }

        /// <summary>
        /// A size in bytes as text with the largest unit that keeps it at 1 or more, e.g.
        /// 1536 gives "1.5 KB". Units step by 1024.
        /// </summary>
        public static string FormatFileSize(this double bytes)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            int unit = 0;
            // Divides while the value is at least 1024 and a larger unit exists. 1536 becomes 1.5
            // KB in one pass and 1048576 becomes 1 MB after two; past TB the number just grows.
            // Abs lets negative sizes scale the same way.
            while (Math.Abs(bytes) >= 1024 && unit < units.Length - 1)
            {
                bytes /= 1024;
                unit++;
            }
            // Bytes are shown as whole numbers. Larger units show at most one decimal, with a
            // trailing zero dropped, in the current culture's format, so 2048 gives "2 KB".
            return (unit == 0 ? bytes.ToString("0") : bytes.ToString("0.#")) + " " + units[unit];
        }

        /// <summary>
        /// Every file below the folder, sub folders included; empty when the folder doesn't exist.
        /// </summary>
        public static List<string> GetFilesRecursively(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return new List<string>();
            // The returned paths start with the folder exactly as it was given.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).ToList();
        }

        /// <summary>
        /// True for a file URL ("file://...") or a local path; false for web and app links.
        /// </summary>
        public static bool IsFile(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;
            // Only the file prefix, matched in any case, or a leading '/' counts. An http link or
            // a relative name gives false.
            return url.StartsWith(FileProtocol, StringComparison.OrdinalIgnoreCase) || url.StartsWith("/");
        }

        public static string RemoveFileProtocol(string url)
        {
            if (url != null && url.StartsWith(FileProtocol, StringComparison.OrdinalIgnoreCase))
                return url.Substring(FileProtocol.Length);
            return url;
        }
    }
}
