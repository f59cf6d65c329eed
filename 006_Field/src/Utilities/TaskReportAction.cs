/*
 * Wraps a task action so it can be applied to a full task or to a compact list item. The result
 * carries the action plus either the task, stamped with new identifiers, or just the item when no
 * matching full task is cached.
 */
using Common.Utilities;
using Field.Caching;
using System;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class TaskReportAction
    {
        public Service.TaskActionEnum Action;

        public TaskReportAction() {}

        public TaskReportAction(Service.TaskActionEnum action)
        {
            Action = action;
        }

        /// <summary>
        /// SetGuids changes the passed task itself, giving it a new Guid and DraftGuid on every
        /// call.
        /// </summary>
        public ReportActionResult Perform(Service.APP_PostTask task)
        {
            var result = new ReportActionResult {Action = Action, Task = task};
            result.Task.SetGuids();
            return result;
        }

		public ReportActionResult Perform(int projectID, Service.TaskCompactItem item){
			var cache = ProjectCache.Instance.GetTaskCache (projectID, item.TaskID);
			cache.Poke (false, false);
			var task = cache.Task;
			// When the cached task is missing or its last revision differs from the item's, Task
			// stays null and Item is set instead. Otherwise Item stays null.
			if (task == null || task.LastRevisionID != item.LatestRevisionID) {
				return new ReportActionResult { Item = item, Action = Action };
			} else {
				return Perform (task);
			}
		}

    }

    public class ReportActionResult
    {
        public Service.TaskCompactItem Item { get; set; }
        public Service.TaskActionEnum Action { get; set; }
        public Service.APP_PostTask Task { get; internal set; }
    }
}
