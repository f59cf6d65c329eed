using System;

namespace Field.Service
{
    /// <summary>
    /// Wire contract for one task in compact lists; member names are kept from renaming so
    /// serialized property names match the server.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class TaskCompactItem
    {
        public int TaskID { get; set; }

        public int TypeID { get; set; }

        public CommentTypeUsageEnum TypeUsage { get; set; }

        /// <summary>
        /// The folder (inbox, outbox, approved, ...) the task is in for the current user.
        /// </summary>
        public FolderFilterKindEnum Folder { get; set; }

        public string IdentificationField { get; set; }

        public string TaskTitle { get; set; }

        public string DescriptionHistory { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Null when the task has no deadline.
        /// </summary>
        public DateTime? Deadline { get; set; }

        public uint StatusColor { get; set; }

        /// <summary>
        /// Colour of the combined check status; shown instead of StatusColor for inspection tasks.
        /// </summary>
        public uint CombinedCheckStatusColor { get; set; }

        public string ThumbnailUrl { get; set; }

        public LocationCompactItem Location { get; set; }

        public int LatestRevisionID { get; set; }

        public int CreatedForRoleID { get; set; }

        public int RecentUserRoleID { get; set; }

        public int? AssignedToRoleID { get; set; }

        public int? ResponsibleSiteUserID { get; set; }

        public string ResponsibleName { get; set; }

        public string ResponsibleCompany { get; set; }

        public int? WorkPackageID { get; set; }

        public string WorkPackageName { get; set; }

        public int? WorkflowID { get; set; }

        public int? ControlPlanItemID { get; set; }

        public bool IsRfi { get; set; }

        public bool IsManagedHoldPointsChecklist { get; set; }

        /// <summary>
        /// Set when IsManagedHoldPointsChecklist is true.
        /// </summary>
        public int? ManagedChecklistID { get; set; }

        public bool IsVisibleDueToObserverStatus { get; set; }
    }
}
