using System;
using System.IO;

namespace Common.Models
{
    /// <summary>
    /// A 360 photo in a local file and the (UTC) time it was taken.
    /// </summary>
    public class Photo360
    {
        public string ImageFilePath { get; set; }
        public DateTime CreatedUTC { get; set; }

        public Photo360(string imageFilePath, DateTime createdUTC)
        {
            ImageFilePath = imageFilePath;
            CreatedUTC = createdUTC;
        }

        /// <summary>
        /// Copies the photo into a new temporary file and returns that file's path.
        /// </summary>
        public static string CreateTemporary360PhotoFile(string sourceFilePath)
        {
            var path = DocumentFileUtilities.GetTemporaryDocumentFilePath(Path.GetExtension(sourceFilePath) is string ext && ext.Length > 0 ? ext : ".jpg");
            File.Copy(sourceFilePath, path, true);
            return path;
        }

        /// <summary>
        /// Writes the photo's bytes into a new temporary file and returns that file's path.
        /// </summary>
        public static string CreateTemporary360PhotoFile(byte[] imageBytes)
        {
            var path = DocumentFileUtilities.GetTemporaryDocumentFilePath(".jpg");
            File.WriteAllBytes(path, imageBytes);
            return path;
        }
    }
}
