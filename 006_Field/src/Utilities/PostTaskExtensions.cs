/*
 * Extension helpers for posting tasks. One gives an outgoing task fresh random identifiers. The
 * other turns a stored document file into the photo payload of a post, taking upload and revision
 * identifiers from whichever attachment type the file holds.
 */
using System.Collections.Generic;
using System.Linq;

using Common.Models;
using Field.Service;

using Field.ModuleFileStore.Utilities;

namespace Field.Utilities
{
    public static class PostTaskExtensions
    {
        public static void SetGuids(this APP_PostTask task)
        {
            task.Guid = System.Guid.NewGuid().ToString();
            task.DraftGuid = System.Guid.NewGuid().ToString();
        }

        public const string DataRecoveryDocumentFileGuidKey = "AppDocumentFileGuid";
        
        /// <summary>
        /// With includeData false the bytes stay null and only metadata is sent. Images get an
        /// empty FileName. Each attachment ID stays null or zero when Data is not the matching
        /// attachment type.
        /// </summary>
        public static PostTaskPhoto ToPostPhoto(this DocumentFile d, bool includeData = true)
        {
            return new PostTaskPhoto
            {
                Data = includeData ? d.FileBytes : null,
                Extension = d.FileExtensionWithoutDot,
                Metadata = d.Metadata?.Select(e => new KeyValueShared { Key = e.Key, Value = e.Value }).ToList() ?? new List<KeyValueShared>(),
                FileName = d.IsImage ? string.Empty : d.Caption,
                UploadID = (d.Data as FileStoreAttachment)?.UploadID,
                CommentRevisionAttachmentID = (d.Data as DailyLogAttachmentData)?.CommentRevisionAttachmentID ?? 0,
                AreaFileRevisionID = (d.Data as FileStoreAttachment)?.AreaFileRevisionID
            };
        }
    }
}
