using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Common.Models
{
    public static class DocumentFileUtilities
    {
        /// <summary>
        /// A path in the document temp folder with the given extension (".jpg" or "jpg"): named
        /// fileName when one is given, else a new unused name.
        /// </summary>
        public static string GetTemporaryDocumentFilePath(string extension, string fileName = null)
        {
            var folder = DocumentFile.DocumentFileTempDirectoryPath;
            Directory.CreateDirectory(folder);
            extension = string.IsNullOrEmpty(extension) ? "" : "." + extension.TrimStart('.');
            var name = string.IsNullOrWhiteSpace(fileName) ? Guid.NewGuid().ToString() : Path.GetFileNameWithoutExtension(fileName);
            return Path.Combine(folder, name + extension);
        }

        /// <summary>
        /// Deletes the document temp folder and everything in it; files still open are left.
        /// </summary>
        /// <summary>
        /// The files as a list of document files (a photo is one).
        /// </summary>
        public static List<DocumentFile> AsDocumentFiles<T>(this IEnumerable<T> files) where T : DocumentFile
        {
            return files?.Cast<DocumentFile>().ToList() ?? new List<DocumentFile>();
        }

        public static void CleanUpDocumentFileTempDirectory()
        {
            var folder = DocumentFile.DocumentFileTempDirectoryPath;
            if (!Directory.Exists(folder))
                return;
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
