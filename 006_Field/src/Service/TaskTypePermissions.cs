using System;
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    /// <summary>
    /// What the user may do with one task type.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class TaskTypePermissions
    {
        public int TaskTypeID { get; set; }

        public bool SiteUserCreateAllowed { get; set; }

        /// <summary>
        /// Workflows in which this task type may not be created.
        /// </summary>
        public List<int> ProjectWideDisabledDisciplines { get; set; }
    }
}
