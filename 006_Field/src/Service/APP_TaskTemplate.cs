/*
 * Describes one task template: its type and ID, name and prefix, flags for what its tasks have and
 * require, a minimum deadline, a default description, and kind flags such as RFI, send checklist,
 * safety and sold unit.
 */
using System.Reflection;
using System.Runtime.Serialization;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskTemplate
    {
        public int TypeID { get; set; }

        public int ID { get; set; }

        public bool IsRfi { get; set; }

        public string Name { get; set; }

        public string Prefix { get; set; }

        public bool AllowCreateClose { get; set; }

        [DataMember(IsRequired = false)]
        public bool AllowFlowChange { get; set; }

        public bool IsActive { get; set; }

        public bool HasLocation { get; set; }

        public bool HasInspectionPlan { get; set; }

        public bool HasDeadline { get; set; }

        /// <summary>
        /// Holds a day count that nothing here checks for sign. DeadlineMinDaysEnabled is a
        /// separate flag, so a value of 0 does not itself mean the minimum is off.
        /// </summary>
        public int DeadlineMinDays { get; set; }

        public bool DeadlineMinDaysEnabled { get; set; }

        public string DefaultDescription { get; set; }

        public bool IsLocationRequired { get; set; }

        public bool IsDeadlineRequired { get; set; }

        public bool IsDescriptionRequired { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsSendChecklist { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsSafetyIssue { get; set; }

        public bool IsSafetyObservation { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsSoldUnitObservation { get; set; }
    }
}
