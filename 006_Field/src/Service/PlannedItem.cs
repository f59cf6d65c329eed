using System;

namespace Field.Service
{
    /// <summary>
    /// Used to identify a planned work package item or ControlPlanRegistraion (afterChecks)
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class PlannedItem
    {
        /// <summary>
        /// ID is a string because planned items are not keyed by integer IDs.
        /// </summary>
        public string ID { get; set; }

        public PlannedItemTypeEnum Type { get; set; }

        public string ZoneName { get; set; }
    }
}
