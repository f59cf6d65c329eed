/*
 * Holds the data of one task submission as a flat set of properties: project and type IDs, title
 * and description, locations, the responsible role and deadline, checklist links, draft settings,
 * properties and photos. It has no logic. Every member is an auto-property that keeps its type's
 * default until a caller sets it, so the list members stay null rather than empty when unset.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_PostTask
    {
        public int ProjectID { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Kept as a string, so no GUID format is checked here.
        /// </summary>
        public string Guid { get; set; }

        public int TaskID { get; set; }

        public TaskActionEnum Action { get; set; }

        public int TypeID { get; set; }

        public List<APP_PostLocation> Locations { get; set; }

        public int ResponsibleRoleID { get; set; }

        /// <summary>
        /// Null means no deadline is set, while the non-nullable IDs here fall back to 0 instead.
        /// </summary>
        public DateTime? Deadline { get; set; }

        public int LastRevisionID { get; set; }

        public string Description { get; set; }

        public int? ModifiedForRoleID { get; set; }

        public int? CreatedForRoleID { get; set; }

        public string ChecklistGuid { get; set; }

        public int ChecklistID { get; set; }

        public int ChecklistTemplateID { get; set; }

        public string ChecklistDataClassItemID { get; set; }

        /// <summary>
        /// This member and the other DataMember-attributed members below are marked not required.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string ChecklistDataClassItemIDDynamicInstanceID { get; set; }

        [DataMember(IsRequired = false)]
        public int InspectionPlanItemID { get; set; }

        public int WorkDescriptionID { get; set; }

        /// <summary>
        /// SaveAsDraft and DraftGuid are independent here, and nothing checks that one is set when
        /// the other is.
        /// </summary>
        public bool SaveAsDraft { get; set; }

        public string DraftGuid { get; set; }

        public int RecentUserRoleID { get; set; }

        public string Placement { get; set; }

        public bool LocationChanged { get; set; }

        public List<PropertyValue> Properties { get; set; }

        public List<PostTaskPhoto> Photos { get; set; }

        [DataMember(IsRequired = false)]
        public int? PlanRegistrationID { get; set; }

        [DataMember(IsRequired = false)]
        public int? LinkToTaskID { get; set; }

        [DataMember(IsRequired = false)]
        public bool ArchiveAssociatedObservations { get; set; }

        [DataMember(IsRequired = false)]
        public int? SoldUnitID { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsDailyLog { get; set; }
    }
}
