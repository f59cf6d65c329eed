/*
 * Carries one location image upload: raw bytes with a file name and an image type, metadata as
 * key-value pairs, and an optional binary store GUID.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class PostLocationImage
    {
        public List<KeyValueShared> Metadata { get; set; }

        /// <summary>
        /// Raw image bytes; nothing here limits their size or checks them against FileName or Type.
        /// </summary>
        public byte[] Data { get; set; }

        public LocationImageTypeEnum Type { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Used when uploading 360 images to binary store and returning FileUpload objects
        /// </summary>
        [DataMember(IsRequired = false)]
        public string BinaryStoreGuid { get; set; }
    }
}
