/*
 * A compact checklist record made only of settable properties: identifiers, title and detail text,
 * created and modified times, a status with an unsigned color, one location plus a location list,
 * control plan links, and the creating and modifying site users. It has no logic, and nothing here
 * keeps ModifiedString in step with Modified.
 */
using System;
using System.Collections.Generic;

namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ChecklistCompactItem
    {
        public ChecklistCompactItem()
        {
        }

        public int ID { get; set; }

        public int TypeID { get; set; }

        public string Title { get; set; }

        public string Detail { get; set; }

        public DateTime Created { get; set; }

        public DateTime Modified { get; set; }

        public string ModifiedString { get; set; }

        public uint StatusColor { get; set; }

        public LocationCompactItem Location { get; set; }

        public List<LocationCompactItem> Locations { get; set; }

        public int ControlPlanID { get; set; }

        public List<int> ControlPlanItemIDs { get; set; }

        public ChecklistStatusEnum Status { get; set; }

        public int CreatedBySiteUserID { get; set; }

        public int ModifiedBySiteUserID { get; set; }

        /// <summary>
        /// Nullable, so no work package is null rather than zero; WorkFlowID below works the same
        /// way.
        /// </summary>
        public int? WorkPackageID { get; set; }

        public int? WorkFlowID { get; set; }

        public string PlannedID { get; set; }

        public string PlannedZoneName { get; set; }

        /// <summary>
        /// Tells whether or not the checklist was created from a planned or after the map got displaced or resized
        /// </summary>
        public bool IsCreatedFromPlanned2D3DChecklist { get; set; }
    }
}
