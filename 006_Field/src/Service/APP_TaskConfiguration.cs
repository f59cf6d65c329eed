/*
 * Gathers lists of subordinates, roles, task templates, work packages, quick fields, permissions
 * per task type, property definitions and the RFI property definitions for each role.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskConfiguration
    {
        public List<APP_Subordinate> Subordinates { get; set; }

        public List<APP_Role> Roles { get; set; }

        public List<APP_TaskTemplate> Templates { get; set; }

        public List<APP_WorkPackage> WorkPackages { get; set; }

        public List<ViewQuickField> QuickFields { get; set; }

        public List<TaskTypePermissions> TaskTypePermissionsList { get; set; }

        public List<ViewPropertyDefinition> PropertyDefinitions { get; set; }

        /// <summary>
        /// Each entry maps one role ID to a list of property definition master IDs.
        /// </summary>
        public List<APP_RolePropertyDefinitions> RolePropertyDefinitionsRfi { get; set; }
    }
}
