using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Field.Service
{
    /// <summary>
    /// One checklist item value sent to the server; many members are optional so older clients
    /// still deserialize.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class PostChecklistItem
    {

        /// <summary>
        /// Used to match UI binding and do server-side checking 
        /// </summary>
        [DataMember(IsRequired = false)]
        public int ID { get; set; }

        /// <summary>
        /// Key identifies the item; Value holds its text answer.
        /// </summary>
        public string Key { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Date and date-time answers travel in dedicated members rather than in Value.
        /// </summary>
        public SimpleDate DateValue { get; set; }

        public SimpleDateTime DateTimeValue { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// DataType is an integer kept beside DataTypeEnum; older payloads carry only the integer.
        /// </summary>
        public int DataType { get; set; }

        /// <summary>
        /// Raw bytes of an attached image with annotations applied.
        /// </summary>
        public byte[] Data { get; set; }

        [DataMember(IsRequired = false)]
        public byte[] DataWithoutAnnotations { get; set; }

        [DataMember(IsRequired = false)]
        public List<PhotoAnnotation> PhotoAnnotations { get; set; }

        [DataMember(IsRequired = false)]
        public int DegreesRotated { get; set; }

        /// <summary>
        /// Client-side identifier used to match the upload.
        /// </summary>
        public string Guid { get; set; }

        [DataMember(IsRequired = false)]
        public string Filename { get; set; }

        [DataMember(IsRequired = false)]
        public string Filetype { get; set; }

        [DataMember(IsRequired = false)]
        public List<KeyValueShared> Metadata { get; set; }

        /// <summary>
        /// Optional; absent payloads fall back to the enum default.
        /// </summary>
        [DataMember(IsRequired = false)]
        public ChecklistItemDataTypeEnum DataTypeEnum { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsDeletedDynamicInstance { get; set; }

        // If its marked as really false, only items with data will be returned from the server (this makes a huge difference when having cameras). 
        // If the answer for the question "is this item modified or not" is unknown/true, it must be set to deafult (false)
        [DataMember(IsRequired = false)]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Used for the ImageUploader component when uploading attachments 
        /// Introduced in v2.11.0.0 - in combination with with the Binarystore and CDN for KIM stuff
        /// DataWithoutAnnotations changes are covered by this property aswell
        /// </summary>
        [DataMember(IsRequired = false)]
        public string BinaryStoreGuid { get; set; }

        [DataMember(IsRequired = false)]
        public string BinaryStoreGuidDataWithoutAnnotations { get; set; }

        // v2.11.5.3 This is non-breaking because when the server returns the item its sends back the list of selected values as comma-seprated string in the Value property - ensuring backwards compatibility
        [DataMember(IsRequired = false)]
        public List<string> ListSelectionValues { get; set; }

        // After adding a new checklist item, this will be the negative ID created on the client side and used by the server side to link uploaded attachments 
        // This must be applied on the server side as temporary key, when getting attachments, when saving them, and finally as "corresponding kay" client side if a user "add, save"
        [DataMember(IsRequired = false)]
        public string DynamicInstanceID { get; set; }

        /// <summary>
        /// Safety count can be forced SafetyCountValue with no null exceptions by wrapping it into a "if(x != null)" statement just like the others
        /// </summary>
        [DataMember(IsRequired = false)]
        public SafetyCount SafetyCountValue { get; set; }

        /// <summary>
        /// Used for the ImageUploader component when uploading attachments 
        /// introduced in v2.14.90.0
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? FileUploadID { get; set; }

        /// <summary>
        /// Used for the ImageUploader component when uploading attachments 
        /// introduced in v2.14.90.0
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? AreaFileRevisionID { get; set; }

        /// <summary>
        /// When converting from back, we don't want to changed selections in the 2D maps, or creating new registrations, so we explicity need to say when uploading PPO, if the user actually deleted an attachment, or if its just changed
        /// Introduced in v2.16.34.0
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsDeletedAttachment { get; set; }

        /// <summary>
        /// Used when we need thumbnails from 360 images
        /// Introduced in v2.16.59.0
        /// </summary>
        [DataMember(IsRequired = false)]
        public string ThumbnailUrl { get; set; }
    }
}
