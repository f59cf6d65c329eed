using System;
using System.Collections.Generic;

namespace Field.Service
{
    /// <summary>
    /// Compact view of a control plan registration, used in lists and maps.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ControlPlanRegistrationCompactItem
    {
        public int ID { get; set; }

        public int TypeID { get; set; }

        public string PlannedID { get; set; }

        public int ControlPlanID { get; set; }

        public List<int> ControlPlanItemIDs { get; set; }

        /// <summary>
        /// Type tells whether this registration is a simple one, a checklist or a task.
        /// </summary>
        public ControlPlanRegistrationTypeEnum Type { get; set; }

        public string Title { get; set; }

        public string Detail { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        public string ModifiedString { get; set; }

        public uint StatusColor { get; set; }

        /// <summary>
        /// Combined status; StatusColor holds the matching display colour as an unsigned packed
        /// value.
        /// </summary>
        public CombinedCheckStatusEnum Status { get; set; }

        public string ThumbnailUrl { get; set; }

        public LocationCompactItem Location { get; set; }

        /// <summary>
        /// Set for every registration: its planned ID and whether it was created from a planned one are
        /// read here whatever the Type.
        /// </summary>
        public ChecklistData Checklist { get; set; }

        /// <summary>
        /// Null when the registration is not a task.
        /// </summary>
        public TaskData Task { get; set; }
    }
}
