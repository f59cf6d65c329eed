/*
 * Describes one role with its parent and root IDs, work package and discipline links, display text
 * and permission flags.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_Role
    {
        public int RoleID { get; set; }
        public int ParentID { get; set; }
        public string WorkPackageName { get; set; }
        public bool AllowCreateTask { get; set; }
        /// <summary>
        /// DisciplineID and WorkPackageID are nullable, so a role may have neither, while ParentID
        /// and RootRoleID are plain ints that default to 0.
        /// </summary>
        public int? DisciplineID { get; set; }
        public int? WorkPackageID { get; set; }
        public RoleTypeEnum RoleType { get; set; }
        public int RootRoleID { get; set; }
        public string DisplayName { get; set; }
        public string DisplayDetail { get; set; }
        public bool UserOnRole { get; set; }

        // RFI Tasktypen
        public int? RfiTaskTypeID { get; set; }
    }
}
