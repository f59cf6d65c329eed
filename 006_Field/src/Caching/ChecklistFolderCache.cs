/*
 * Keeps a project's checklist folder tree and its custom filter folders in memory and mirrors both
 * lists in two SQLite tables. LoadRemoteData fetches them from the field service, SaveToCache
 * replaces the stored rows with the current lists, and LoadFromCache reads those rows back.
 * GetChecklistFolders flattens the tree so that callers, and the change check after a remote load,
 * see every nested folder. Reset drops only the in-memory lists, while Clear also empties both
 * tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Field.Service;

namespace Field.Caching
{
    class ChecklistFolderCache : FieldAsyncProgramCacheBase
    {
        public List<APP_ChecklistFolder> ChecklistFolders { get; private set; }
        public List<APP_CustomChecklistFilterFolder> CustomFilterFolders { get; set; }

        public ChecklistFolderCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            // Both tables are created up front so later reads and deletes in this class find them.
            CreateTableLocked<ChecklistFolderEntry>();
            CreateTableLocked<ChecklistCustomFilterFolderEntry>();
        }

        protected override async Task LoadRemoteData()
        {
            var result = (await GetFieldService().GetChecklistFolders3Async()).Value;
            // Counts come from the flattened tree, so nested folders count too: two roots with
            // three children give 5, and one added child makes 6 and triggers the update. Renames
            // that keep the count do not.
            int numBefore = GetChecklistFolders()?.Count ?? 0;
            // Null results become empty lists, so SaveToCache never enumerates null.
            this.ChecklistFolders = result.Folders ?? new List<APP_ChecklistFolder>();
            this.CustomFilterFolders = result.CustomFilterFolders ?? new List<APP_CustomChecklistFilterFolder>();
            int numAfter = GetChecklistFolders()?.Count ?? 0;
            if (numAfter != numBefore)
            {
                // Number of folders changed, see if configuration has to change as well
                ProjectCache.Instance.ChecklistConfiguration.Update(loadFromCache: false);
            }
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(db =>
            {
                // Deleting before inserting keeps exactly one snapshot in each table.
                db.DeleteAll<ChecklistFolderEntry>();
                db.InsertAll(ChecklistFolders.Select(x => new ChecklistFolderEntry()
                {
                    Data = x
                }));
                db.DeleteAll<ChecklistCustomFilterFolderEntry>();
                db.InsertAll(CustomFilterFolders.Select(x => new ChecklistCustomFilterFolderEntry()
                {
                    Data = x
                }));
            });
        }

        public override void Reset()
        {
            base.Reset();
            ChecklistFolders = null;
            CustomFilterFolders = null;
        }

        public override void Clear()
        {
            Database.Execute(db => db.Table<ChecklistFolderEntry>().Delete(x => true));
            Database.Execute(db => db.Table<ChecklistCustomFilterFolderEntry>().Delete(x => true));
            
            Reset();
        }

        protected override Task<bool> LoadFromCache()
        {
            return Database.ExecuteAsync(db =>
            {
                this.ChecklistFolders = db.Table<ChecklistFolderEntry>().Select(x => x.Data).ToList();
                this.CustomFilterFolders = db.Table<ChecklistCustomFilterFolderEntry>().Select(x => x.Data).ToList();
                // Reports success only when at least one top-level folder was stored; custom
                // filter folders alone do not count.
                return this.ChecklistFolders.Any();
            });
        }

        public List<APP_ChecklistFolder> GetChecklistFolders()
        {
            List<APP_ChecklistFolder> result = new List<APP_ChecklistFolder>();
            GetChecklistFoldersRecursively(this.ChecklistFolders, result);
            return result;
        }

        /// <summary>
        /// Adds each parent before its children, so root A with children B and C yields A, B, C. A
        /// null Children list ends that branch.
        /// </summary>
        private void GetChecklistFoldersRecursively(List<APP_ChecklistFolder> folders, List<APP_ChecklistFolder> result)
        {
            if (folders == null)
                return;

            foreach (var item in folders)
            {
                result.Add(item);
                GetChecklistFoldersRecursively(item.Children, result);
            }
        }

        private class ChecklistFolderEntry : CacheEntry<APP_ChecklistFolder>
        {
        }

        private class ChecklistCustomFilterFolderEntry : CacheEntry<APP_CustomChecklistFilterFolder>
        {
        }
    }

}
