/*
 * Identifies a checklist type by a required integer TypeID, optionally narrowed by nullable work
 * package, workflow and control plan item IDs, where null means not given.
 */
using System.Runtime.Serialization;

namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ChecklistTypeIdentifier 
    {
        public int TypeID { get; set; }

        public int? WorkPackageID { get; set; }

        [DataMember(IsRequired = false)]
        public int? WorkFlowID { get; set; }

        [DataMember(IsRequired = false)]
        public int? ControlPlanItemID { get; set; }
    }
}
