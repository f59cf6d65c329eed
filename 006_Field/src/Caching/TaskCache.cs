/*
 * Holds the report, post task and checklist of one task, chosen by TaskID, in properties, and
 * stores them per task ID as SQLite ReportEntry rows. The base class hooks load the current task
 * from the database or from the field service. The public Load methods fetch one or many tasks,
 * optionally replace their stored rows, and push the returned compact items into the project's
 * task list cache. Stored rows carry the report's last revision ID, which IsOutdatedOrIncomplete
 * compares against a given revision, also checking for attachments missing from DataCache.
 */
using Common.Caching;
using Common.Logging;
using Common.Models;
using Common.Utilities;
using Field.Service;
using Field.Utilities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Field.Caching
{

    public class TaskCache : FieldProgramCacheBase
    {
        /// <summary>
        /// Bundle serialized as the Data of one ReportEntry.
        /// </summary>
        private class ReportData
        {
            public APP_TaskReport Report { get; set; }
            public APP_PostTask Task { get; set; }
            public APP_SendChecklistTask SendChecklist { get; set; }
        }

        /// <summary>
        /// The save methods delete before inserting, which keeps one row per task ID. LastUpdated
        /// is text in CalbedexDateTimeFormat, and LatestRevisionID copies the report's
        /// LastRevisionID.
        /// </summary>
        private class ReportEntry : CacheEntry<ReportData>
        {
            public int TaskID { get; set; }
            public bool IsInvalidated { get; set; }
            public string LastUpdated { get; set; }
            public int LatestRevisionID { get; set; }
        }

        private int _TaskID;
        public int TaskID
        {
            get { return _TaskID; }
            set
            {
                // Switching task clears Report and calls base.Reset before anything is loaded for
                // the new ID.
                _TaskID = value;
                Report = null;
                base.Reset();
            }
        }

        public APP_TaskReport Report { get; private set; }
        public APP_PostTask Task { get; private set; }
        public APP_SendChecklistTask SendChecklist { get; private set; }

        public TaskCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<ReportEntry>();
        }

        protected override void LoadRemoteData()
        {
            // Marks the cache as updating until the success callback calls FinishedUpdating or
            // LoadRemoteFailed receives the error.
            Updating = true;
            // save is false here, so LoadReport writes nothing; storing is left to SaveToCache.
            LoadReport(TaskID, (r, t, c) =>
            {
                Report = r;
                Task = t;
                SendChecklist = c;
                FinishedUpdating();
            }, LoadRemoteFailed, false);
        }

        protected override void SaveToCache()
        {
            SaveReport(TaskID, Report, Task, SendChecklist);
        }

        protected override bool LoadFromCache()
        {
            // When no row is stored for the current TaskID, this reports a cache miss and leaves
            // the properties unchanged.
            var entry = GetEntry();
            if (entry == null)
            {
                return false;
            }
            Report = entry.Data.Report;
            Task = entry.Data.Task;
            SendChecklist = entry.Data.SendChecklist;

            // LastUpdated stays null when the stored text is missing or not in the exact format.
            // The null format provider means the current culture is used.
            LastUpdated = null;
            if (DateTime.TryParseExact(entry.LastUpdated, CalbedexUtil.CalbedexDateTimeFormat, null, System.Globalization.DateTimeStyles.None, out DateTime parsedDate))
            {
                LastUpdated = parsedDate;
            }

            return true;
        }

        public override void Reset()
        {
            // The base state is reset first, then the three held values are cleared.
            base.Reset();
            Report = null;
            Task = null;
            SendChecklist = null;
        }

        public override void Clear()
        {
            // Deletes the rows of every task, not just the current one, before clearing the
            // in-memory values.
            Database.Execute(db => db.Table<ReportEntry>().Delete(x => true));
            Reset();
        }

        public TaskCompactItem GetItem()
        {
            return ProjectCache.Instance.GetTaskListCache(ProjectID).GetItem(TaskID);
        }

        private ReportEntry GetEntry()
        {
            return GetEntry(TaskID);
        }

        public bool IsOutdatedOrIncomplete(int taskID, int latestRevisionID)
        {
            var report = GetEntry(taskID);
            // Example: a stored revision of 3 against a latest of 4 is outdated. A missing row
            // also counts as outdated, because the lifted comparison with null yields false.
            return !HasNewestReport(report, latestRevisionID) || IsIncomplete(report);
        }

        private static bool HasNewestReport(ReportEntry report, int latestRevisionID)
        {
            return report?.LatestRevisionID >= latestRevisionID;
        }

        private static bool IsIncomplete(ReportEntry report)
        {
            var entries = (report?.Data.Report.Entries ?? new List<APP_TaskReportEntry>());
            // An entry makes the report incomplete when any of its attachments has a file URL that
            // DataCache does not hold. A missing row gives an empty list and is not incomplete.
            return entries.Any(entry => entry.Attachments != null && entry.Attachments.Any(attachment => !DataCache.Instance.Contains(attachment.GetFileUrl())));
        }

        public void LoadReport(int taskID, Action<APP_TaskReport, APP_PostTask, APP_SendChecklistTask> callback, Action<Exception, XElement> error, bool save = true)
        {
            // Requests only this task ID, and the error callback is handed straight to the service
            // call.
            GetFieldService().BeginGetTasks(new List<int> { taskID }, error, r =>
            {
                // Only the first returned task is used. Any of its parts may be null, so the
                // callback can receive nulls.
                var task = r.Value?.FirstOrDefault();
                var report = task?.Report;
                var compactItem = task?.Item;
                var post = task?.Task2;
                var checklist = task?.SendChecklist2;
                // The report is stored only when save is set and the service returned one. The
                // compact item is updated either way.
                if (save && report != null)
                {
                    SaveReport(taskID, report, post, checklist);
                }
                if (compactItem != null)
                {
                    ProjectCache.Instance.GetTaskListCache(ProjectID).UpdateItem(compactItem);
                }
                callback(report, post, checklist);
            });
        }

        public void LoadReports(List<int> taskIDs, Action<List<(APP_TaskReport report, APP_PostTask post, APP_SendChecklistTask checklist)>> callback, Action<Exception, XElement> error, bool save = true)
        {
            GetFieldService().BeginGetTasks(taskIDs, error, r =>
            {
                List<(APP_TaskReport, APP_PostTask, APP_SendChecklistTask)> responses = new List<(APP_TaskReport, APP_PostTask, APP_SendChecklistTask)>();
                List<TaskCompactItem> taskItems = new List<TaskCompactItem>();
                List<int> newTaskIDs = new List<int>();
                // Null tasks are skipped. The others are collected in response order, with their
                // IDs taken from the post task.
                foreach (APP_Task t in r.Value)
                {
                    if (t != null)
                    {
                        var report = t.Report;
                        var compactItem = t.Item;
                        var post = t.Task2;
                        var checklist = t.SendChecklist2;

                        if (compactItem != null)
                        {
                            taskItems.Add(compactItem);
                        }
                        newTaskIDs.Add(post.TaskID);
                        responses.Add((report, post, checklist));
                    }
                }
                // Saving replaces the rows for the collected IDs before the task list cache is
                // updated and the callback runs.
                if (save)
                {
                    SaveReports(newTaskIDs, responses);
                }
                ProjectCache.Instance.GetTaskListCache(ProjectID).UpdateItems(taskItems);
                callback(responses);
            });
        }

        /// <summary>
        /// Awaited counterpart of LoadReports: both the save and the task list update finish before
        /// the list is returned.
        /// </summary>
        public async Task<List<(APP_TaskReport, APP_PostTask, APP_SendChecklistTask)>> LoadReportsAsync(List<int> taskIDs, bool save = true)
        {

            var r = await GetFieldService().GetTasksAsync(taskIDs);
            var tasks = r.Value;
            List<(APP_TaskReport, APP_PostTask, APP_SendChecklistTask)> result = new List<(APP_TaskReport, APP_PostTask, APP_SendChecklistTask)>();
            List<TaskCompactItem> taskItems = new List<TaskCompactItem>();
            List<int> newTaskIDs = new List<int>();
            foreach (APP_Task t in tasks)
            {
                if (t != null)
                {
                    var report = t.Report;
                    var compactItem = t.Item;
                    var post = t.Task2;
                    var checklist = t.SendChecklist2;

                    if (compactItem != null)
                    {
                        taskItems.Add(compactItem);
                    }
                    newTaskIDs.Add(post.TaskID);
                    result.Add((report, post, checklist));
                }
            }
            if (save)
            {
                await SaveReportsAsync(newTaskIDs, result);
            }

            await ProjectCache.Instance.GetTaskListCache(ProjectID).UpdateItemsAsync(taskItems);

            return result;
        }

        public async Task<(APP_TaskReport, APP_PostTask, APP_SendChecklistTask)> LoadReportAsync(int taskID, bool save = true)
        {
            // An empty response yields the default tuple, with all three values null.
            return (await LoadReportsAsync(new List<int>() { taskID }, save)).FirstOrDefault();
        }

        public void SaveReport(int taskID, APP_TaskReport report, APP_PostTask task, APP_SendChecklistTask checklist)
        {
            Database.Execute(db =>
            {
                // Delete and insert run inside one Database.Execute call, leaving one row for the
                // task. LastUpdated is stamped from the property's current value, not from the
                // time of saving.
                db.Table<ReportEntry>().Delete(x => x.TaskID == taskID);
                var savedReport = new ReportEntry()
                {
                    TaskID = taskID,
                    Data = new ReportData()
                    {
                        Report = report,
                        Task = task,
                        SendChecklist = checklist
                    },
                    LastUpdated = LastUpdated?.ToString(CalbedexUtil.CalbedexDateTimeFormat),
                    LatestRevisionID = report.LastRevisionID
                };

                db.Insert(savedReport);
            });
        }

        public void SaveReports(List<int> taskIDs, List<(APP_TaskReport report, APP_PostTask post, APP_SendChecklistTask checklist)> tasks)
        {
            Database.Execute(db =>
            {
                // Rows are deleted for all passed IDs, but only tuples with a non-null report are
                // reinserted. A task returned without a report therefore ends up with no stored
                // row.
                db.Table<ReportEntry>().Delete(x => taskIDs.Contains(x.TaskID));
                // Each row is keyed by its post's TaskID rather than by the taskIDs list.
                List<ReportEntry> savedReports = tasks.Where(t => t.report != null).Select(t =>
                    new ReportEntry
                    {
                        TaskID = t.post.TaskID,
                        Data = new ReportData()
                        {
                            Report = t.report,
                            Task = t.post,
                            SendChecklist = t.checklist
                        },
                        LastUpdated = LastUpdated?.ToString(CalbedexUtil.CalbedexDateTimeFormat),
                        LatestRevisionID = t.report.LastRevisionID
                    }).ToList();
                // The second argument runs the inserts in one transaction.
                db.InsertAll(savedReports, true);
            });
        }

        public async Task SaveReportsAsync(List<int> taskIDs, List<(APP_TaskReport report, APP_PostTask post, APP_SendChecklistTask checklist)> tasks)
        {
            // Same steps as SaveReports, run through ExecuteAsync so callers can await the write.
            await Database.ExecuteAsync(db =>
            {
                db.Table<ReportEntry>().Delete(x => taskIDs.Contains(x.TaskID));
                List<ReportEntry> savedReports = tasks.Where(t => t.report != null).Select(t =>
                    new ReportEntry
                    {
                        TaskID = t.post.TaskID,
                        Data = new ReportData()
                        {
                            Report = t.report,
                            Task = t.post,
                            SendChecklist = t.checklist
                        },
                        LastUpdated = LastUpdated?.ToString(CalbedexUtil.CalbedexDateTimeFormat),
                        LatestRevisionID = t.report.LastRevisionID
                    }).ToList();
                db.InsertAll(savedReports, true);
            });
        }

        private ReportEntry GetEntry(int taskID)
        {
            return Database.Execute(db => db.Table<ReportEntry>().FirstOrDefault(x => x.TaskID == taskID));
        }

        public (APP_TaskReport report, APP_PostTask task, APP_SendChecklistTask checklist) GetReport(int taskID)
        {
            var entry = GetEntry(taskID);

            // Returns three nulls when the task has no stored row.
            return (entry?.Data.Report, entry?.Data.Task, entry?.Data.SendChecklist);
        }

        public void Delete(int taskID)
        {
            // Only the stored row is removed; the in-memory Report, Task and SendChecklist stay as
            // they are.
            Database.Execute(db => db.Table<ReportEntry>().Delete(x => x.TaskID == taskID));
        }

        public void DeleteTasks(List<int> taskIDs)
        {
            Database.Execute(db => db.Table<ReportEntry>().Delete(x => taskIDs.Contains(x.TaskID)));
        }

    }

    public class HasNewestReportResult
    {
        public APP_TaskReport Report { get; set; }
        public bool IsOutdated { get; set; }
    }

}
