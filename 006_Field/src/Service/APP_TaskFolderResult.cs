/*
 * Carries the task folders together with custom filter folders and draft figures.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskFolderResult
    {
        public List<APP_TaskFolder> Folders { get; set; }

        public int DraftCount { get; set; }

        /// <summary>
        /// HasDrafts is stored apart from DraftCount, so this class does not keep the two in step.
        /// </summary>
        public bool HasDrafts { get; set; }
        public List<APP_CustomTaskFilterFolder> CustomFilterFolders { get; set; }
    }
}
