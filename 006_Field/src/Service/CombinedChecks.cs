using System.Collections.Generic;
using System.Linq;

namespace Field.Service
{
    /// <summary>
    /// Filter parameters for fetching combined checks; each list narrows the result by one
    /// dimension.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class CombinedChecks
    {
        public bool IsSupervision { get; set; }

        public bool ShowTestPlanTasks { get; set; }

        /// <summary>
        /// These list filters may be null; callers should not assume an empty list.
        /// </summary>
        public List<int> ChecklistTypeIDs { get; set; }

        public List<ControlPlanTypeEnum> PlanTypes { get; set; }

        public List<int> PlanIDs { get; set; }

        public List<int> PlanItemIDs { get; set; }

        public List<int> BuildingBaseIDs { get; set; }

        /// <summary>
        /// Level, room, zone and element filters are matched by string identifiers, so comparisons
        /// depend on exact text.
        /// </summary>
        public List<string> LevelExternalIDs { get; set; }

        public List<string> RoomNames { get; set; }

        public List<string> ZoneNames { get; set; }

        public List<string> BimElementUniqueIDs { get; set; }

        /// <summary>
        /// Chooses which extent dimension the lists above are applied to.
        /// </summary>
        public ExtentItemTypeEnum FilterType { get; set; }

        /// <summary>
        /// All returned registrations will have the probability to include the "shared" fields that the rendering and 2D data structures share
        /// This means we can avoid extra web request in the webrrender stuff etc. 
        /// Also, it makes it possible to check but "HasData, HasAttachment, Result" all at once for X amount of registrations
        /// v2.10.67.0 
        /// </summary>
        public bool GetOnlySharedFields { get; set; }

        /// <summary>
        /// If this setting = true, planned registrations shall be filtered away from the result
        /// This significantly speeds up CANP => Checks, as we avoid generating all permutations of the 2D status results
        /// v2.10.67.4
        /// </summary>
        public bool FilterPlannedChecklists { get; set; }

        /// <summary>
        /// Used for the ShowTestPlanTasks on the compact maps
        /// </summary>
        public bool GetRegistrationsOutsideDefinedZones { get; set; }

        /// <summary>
        /// When true, default view settings are applied in place of stored ones.
        /// </summary>
        public bool ForceDefaultViewSettings { get; set; }
    }
}
