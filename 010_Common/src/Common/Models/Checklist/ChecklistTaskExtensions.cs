using System.Collections.Generic;
using System.Linq;

namespace Common.Models.Checklist
{
    public static class ChecklistTaskExtensions
    {
        /// <summary>
        /// True when a task was made from the item with this key (and copy, for a dynamic item).
        /// </summary>
        public static bool HasAnyChecklistTasks(this IEnumerable<ChecklistTask> tasks, string templateItemKey, string dynamicInstanceID)
        {
            return tasks?.Any(x => x.Key == templateItemKey && (string.IsNullOrEmpty(dynamicInstanceID) ? string.IsNullOrEmpty(x.DynamicInstanceID) : x.DynamicInstanceID == dynamicInstanceID)) == true;
        }
    }
}
