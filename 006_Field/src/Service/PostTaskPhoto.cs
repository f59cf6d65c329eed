using Field.Service;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Field.Service
{
    /// <summary>
    /// Task or registration photo upload.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class PostTaskPhoto
    {
        public List<KeyValueShared> Metadata { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Used for Control Plan registration photos and task photos
        /// </summary>
        [DataMember(IsRequired = false)]
        public int CommentRevisionAttachmentID { get; set; }

        /// <summary>
        /// File extension of the photo.
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// Used for Binary Store Connection. When uploading FileUpload objects, and uploading them on the server, they will have a binary store connection with the Binary Store
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? UploadID { get; set; }

        /// <summary>
        /// Introduced in v2.14.90.0
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? AreaFileRevisionID { get; set; }


        /// <summary>
        /// File name of the photo.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Introduced in v2.10.107
        /// </summary>
        [DataMember(IsRequired = false)]
        public string BinaryStoreGuid { get; set; }
    }
}
