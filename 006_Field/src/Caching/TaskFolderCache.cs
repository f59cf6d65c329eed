/*
 * Keeps a project's task folders, custom filter folders and draft counters, fetched from the field
 * service and persisted in SQLite. LoadRemoteData fills the in-memory properties, SaveToCache
 * writes the two lists into their own tables and the counters as stored values, and LoadFromCache
 * reads all of them back. Reset drops the in-memory lists, while Clear also deletes stored folder
 * rows before resetting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Field.Service;
using SQLite;

namespace Field.Caching
{

    /// <summary>
    /// Cache row holding a task configuration together with the project it belongs to.
    /// </summary>
    class TaskConfigEntry : CacheEntry<APP_TaskConfiguration>
    {
        public int ProjectID { get; set; }
    }

    class TaskFolderCache : FieldAsyncProgramCacheBase
    {
        public List<APP_TaskFolder> Folders
        {
            get;
            private set;
        }

        public List<APP_CustomTaskFilterFolder> CustomFilterFolders
        {
            get;
            set;
        }

        public int DraftCount
        {
            get;
            private set;
        }

        public bool HasDrafts
        {
            get;
            private set;
        }

        public TaskFolderCache(int projectID, ExtendedSQLiteConnection database)
            : base(projectID, database)
        {
            // Both tables are created up front so later save and load callbacks can query them
            // without checking for existence.
            CreateTableLocked<TaskFolderEntry>();
            CreateTableLocked<TaskCustomFilterFolderEntry>();
        }

        public APP_TaskFolder GetTaskFolder(APP_TaskFolderTypeEnum type)
        {
            // Returns null while nothing has been loaded or after Reset, instead of throwing;
            // otherwise the first folder of the requested type, or null if none matches.
            if (Folders == null)
                return null;
            return Folders.FirstOrDefault(f => f.FolderType == type);
        }

        protected override async Task LoadRemoteData()
        {
            var data = (await GetFieldService().GetTaskFolders2Async()).Value;

            // Null lists from the service become empty lists so SaveToCache can enumerate them
            // without null checks.
            Folders = data.Folders ?? new List<APP_TaskFolder>();
            CustomFilterFolders = data.CustomFilterFolders ?? new List<APP_CustomTaskFilterFolder>();
            DraftCount = data.DraftCount;
            HasDrafts = data.HasDrafts;
        }

        protected override async Task SaveToCache()
        {
            await Database.ExecuteAsync(db =>
            {
                // Each table is emptied before inserting, so the stored rows always mirror the
                // current lists rather than accumulating duplicates.
                db.DeleteAll<TaskFolderEntry>();
                db.InsertAll(Folders.Select(entry => new TaskFolderEntry { Data = entry }));

                db.DeleteAll<TaskCustomFilterFolderEntry>();
                db.InsertAll(CustomFilterFolders.Select(entry => new TaskCustomFilterFolderEntry { Data = entry }));
            });

            await SaveValue("DraftCount", DraftCount);
            await SaveValue("HasDrafts", HasDrafts);
        }

        public override void Reset()
        {
            base.Reset();
            Folders = null;
            CustomFilterFolders = null;
        }

        public override void Clear()
        {
            Database.Execute(db => db.Table<TaskFolderEntry>().Delete(x => true));
            Reset();
        }

        protected override async Task<bool> LoadFromCache()
        {
            // Counters are read before the tables and are not part of the return value.
            DraftCount = await LoadValue<int>("DraftCount");
            HasDrafts = await LoadValue<bool>("HasDrafts");

            return await Database.ExecuteAsync(db =>
            {
                Folders = db.Table<TaskFolderEntry>().Select(x => x.Data).ToList();
                CustomFilterFolders = db.Table<TaskCustomFilterFolderEntry>().Select(x => x.Data).ToList();
                // Success means at least one folder was cached; an empty folder table reports
                // false even if custom filter folders exist.
                return Folders.Any();
            });
        }

        class TaskFolderEntry : CacheEntry<APP_TaskFolder> { }
        class TaskCustomFilterFolderEntry : CacheEntry<APP_CustomTaskFilterFolder> { }
    }
}
