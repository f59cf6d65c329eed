/*
 * Describes one task folder by name, folder type, item count and filter kinds, and Count defaults
 * to 0.
 */
using System.Collections.Generic;
using System.Reflection;
using Calbedex.EnumApp.TaskList.Task;
using Calbedex.BLL.Task;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_TaskFolder
    {
        public string Name { get; set; }

        public APP_TaskFolderTypeEnum FolderType { get; set; }

        public int Count { get; set; }

        public List<FolderFilterKindEnum> Filters { get; set; }
    }
}
