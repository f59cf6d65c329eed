using System.Linq;

namespace Field.Service
{
    /// <summary>
    /// Carries the planned and workflow links of a checklist inside a control plan registration.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ChecklistData
    {
        public ChecklistData()
        {
        }

        /// <summary>
        /// Null means the checklist has no work package, not the ID 0.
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
