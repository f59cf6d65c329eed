using System.Collections.Generic;
using System.Linq;

namespace Field.Service
{
    /// <summary>
    /// Filters for the mobile compact checklist list; null lists mean no restriction by that
    /// dimension.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class Forms
    {

        /// <summary>
        /// For Mobile App - returns a compact list of checklists of these checklist types. Null params returns all checklists
        /// </summary>
        public List<int> ChecklistTypeIDs { get; set; }

        /// <summary>
        /// For Mobile App - returns a compact list of checklists from these workpackages. Null params returns all checklists
        /// </summary>
        public List<int> WorkPackageIDs { get; set; }
        
        /// <summary>
        /// For Mobile App - returns a compact list of checklists in these workflows. Null params returns all checklists
        /// </summary>
        public List<int> WorkflowIDs { get; set; }

        /// <summary>
        /// For Mobile App - returns a compact list of all checklists that uses a ProjectTemplate. Null params returns all checklists
        /// </summary>
        public List<int> ProjectTemplateIDs { get; set; }

        /// <summary>
        /// For Mobile App - returns a compact list of checklists connected to building bases. Null params returns all checklists, also those not on building bases
        /// </summary>
        public List<int> BuildingBaseIDs { get; set; }

        /// <summary>
        /// For Mobile App - returns a compact list of checklists connected to a level.
        /// </summary>
        public List<string> LevelExternalIDs { get; set; }

        /// <summary>
        /// For Mobile App - returns a compact list of checklists connected to a Room. 
        /// </summary>
        public List<string> RoomNames { get; set; }

        /// <summary>
        /// For Mobile App - returns a compact list of checklists connected to a zone. 
        /// </summary>
        public List<string> ZoneNames { get; set; }

        /// <summary>
        /// If this setting is true, only checklists with an underlying workflow (R2) WorkPackage containing Hold points must be returned
        /// v2.10.124.0
        /// </summary>
        public bool GetOnlyHoldPointChecklists { get; set; }
    }
}
