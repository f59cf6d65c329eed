using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

namespace Field.Service
{
    /// <summary>
    /// Attaches a comment to a BIM element.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class PostBIMElement
    {
        /// <summary>
        /// The UniqueID of the element which is visible in the property panel after clicking it
        /// </summary>
        public string ElementUniqueID { get; set; }

        /// <summary>
        /// If the comment comes from a BCF file, this is the exteneral ID preserved in the BCF file (only case is from the accessmanagement thing. Don't know how they did that they get the wrong external ID)
        /// This is only used in the business logic to relocate comments to the correct element after they went through a BCF export => Import
        /// 
        /// </summary>
        public string ExternalIDFromBCF { get; set; }
        
        /// <summary>
        /// Used for the legacy document tasks in checklists that are tagged to BIM elements - they can also have ZoneBIM, Tag and RoomBIM elements attached This type describes the selected layer that the comment is attached to.
        /// </summary>
        [DataMember(IsRequired = false)]
        public CommentBimElementTypeEnum Type { get; set; }

        /// <summary>
        /// The color that the comment has from a BCF file - is only used on export right now - it could be used to redefine layers in the model instead of deciding on them on the fly.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Color { get; set; }
    }
}
