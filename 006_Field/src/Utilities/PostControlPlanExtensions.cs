/*
 * Maps a stored document to the image payload posted with a control plan registration, with the
 * file bytes optional.
 */
using Common.Models;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using System.Linq;

namespace Field.Utilities
{
    public static class PostControlPlanExtensions
    {
        public static PostControlPlanImage ToPostImage(this DocumentFile document, bool includeData = true)
        {
            return new PostControlPlanImage()
            {
                Guid = document.Guid,
                FileName = !string.IsNullOrWhiteSpace(document.Caption) && document.IsFileStoreFile() ? document.Caption : "photo" + document.FileExtension,
                Data = includeData ? document.FileBytes : null,
                Metadata = document.Metadata.Select(exif => new KeyValueShared() { Key = exif.Key, Value = exif.Value }).ToList(),
                AreaFileRevisionID = (document.Data as FileStoreAttachment)?.AreaFileRevisionID,
                UploadID = (document.Data as FileStoreAttachment)?.UploadID
            };
        }
    }
}
