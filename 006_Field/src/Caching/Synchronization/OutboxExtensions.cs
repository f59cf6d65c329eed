/*
 * Adds extension queries to Outbox that run inside outbox.database.Execute. The generic ones count
 * or list actions for the current WS.ProjectID that pass the outbox's UserPredicate. The
 * TaskAction versions also exclude drafts, report whether a task's action failed, or look up a
 * draft and ask the outbox whether it is processing. The outbox binary folder sits beside the
 * SQLite database folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching.Synchronization;
using Field.Services;
using Common.Caching;
using System.IO;
using Common.DependencyServices;
using Xamarin.Forms;

namespace Field.Caching.Synchronization
{
    public static class OutboxExtensions
    {
        
        /// <summary>
        /// The path is recomputed on each read from the ISQLite dependency service.
        /// </summary>
        public static string OutboxBinaryFolderPath
        {
            get
            {
                var dataService = DependencyService.Get<ISQLite>();
                return Path.Combine(dataService.GetDatabaseFolderPath(), "Outbox");
            }
        }

        public static int GetProjectCount<T>(this Outbox<T> outbox) where T : class, IFieldSyncAction, ISynchronizable, new()
        {
            return outbox.database.Execute(db =>
            {
                return db.Table<T>().Where(outbox.UserPredicate).Count(x => x.ProjectID == WS.ProjectID);
            });
        }

        public static IEnumerable<T> GetProjectActions<T>(this Outbox<T> outbox) where T : class, IFieldSyncAction, ISynchronizable, new()
        {
            return outbox.database.Execute(db =>
            {
                return db.Table<T>().Where(outbox.UserPredicate).Where(x => x.ProjectID == WS.ProjectID).ToList();
            });
        }

        /// <summary>
        /// For Outbox&lt;TaskAction&gt;, C# prefers this non-generic overload over the generic one,
        /// so draft actions are left out of the count.
        /// </summary>
        public static int GetProjectCount(this Outbox<TaskAction> outbox)
        {
            return outbox.database.Execute(db =>
            {
                return db.Table<TaskAction>().Where(outbox.UserPredicate).Count(x => x.ProjectID == WS.ProjectID && !x.IsDraft);
            });
        }

        /// <summary>
        /// The lookup matches on ObjectID alone, with no user or project filter. A failed action
        /// counts as rejected only while the internet is available.
        /// </summary>
        public static bool IsRejected(this Outbox<TaskAction> outbox, int taskID)
        {
            var action = outbox.database.Execute(db =>
            {
                return db.Table<TaskAction>().FirstOrDefault(x => x.ObjectID == taskID);
            });

            if (action == null)
            {
                return false;
            }

            return action.Failed && DependencyServiceFactory.AppUtils.IsInternetAvailable();
        }

        /// <summary>
        /// The out action is null when no action has this draft GUID. The result comes from
        /// IsActionProcessing either way.
        /// </summary>
        public static bool IsDraftActionProcessing(this Outbox<TaskAction> outbox, string draftGuid, out TaskAction action)
        {
            action = outbox.database.Execute(db =>
            {
                return db.Table<TaskAction>().FirstOrDefault(x => x.DraftGuid == draftGuid);
            });

            return outbox.IsActionProcessing(action);
        }
    }
}
