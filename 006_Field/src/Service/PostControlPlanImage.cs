using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Field.Service
{
	/// <summary>
	/// Control plan image upload; bytes may be sent inline or referenced by binary store GUID.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class PostControlPlanImage
    {
        public List<KeyValueShared> Metadata { get; set; }

        /// <summary>
        /// Raw image bytes.
        /// </summary>
        public byte[] Data { get; set; }

        public string FileName { get; set; }

        [DataMember(IsRequired = false)]
        public string BinaryStoreGuid { get; set; }

        [DataMember(IsRequired = false)]
        public string Guid { get; set; }
        
        /// <summary>
        /// Introduced in v2.14.90.0
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? UploadID { get; set; } // Used on the 3D BCF API, so we don´t know the fileID of images yet (KIM API)

        /// <summary>
        /// Introduced in v2.14.90.0
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? AreaFileRevisionID { get; set; }
    }
}
