/*
 * Caches a project's distribution lists in a local table. LoadRemoteData fetches them from the
 * field service into DistributionsLists. SaveToCache replaces every stored row with entries that
 * wrap those lists, and LoadFromCache reads them back. Each row also keeps the list's ID in its
 * own column, so Get can look up one list without loading the others. Clear empties the table and
 * then calls Reset, which drops the in-memory list.
 */
using Common.Caching;
using Common.DependencyServices;
using Common.Utilities;
using Field.Service;
using System.Collections.Generic;
using System.Linq;

namespace Field.ModuleFileStore.Caching
{
    class DistributionListCache : Field.Caching.FieldProgramCacheBase
    {
        /// <summary>
        /// Table row that wraps one distribution list; the parameterless constructor lets the table
        /// build rows when reading them back.
        /// </summary>
        class DistributionListEntry : CacheEntry<APP_DistributionList>
        {
            public DistributionListEntry() { }
            public DistributionListEntry(APP_DistributionList list)
            {
                Data = list;
                // The ID is copied into its own property so queries such as Get can filter on it.
                DistributionListID = list.ID;
            }

            public int DistributionListID { get; set; }
        }

        public List<APP_DistributionList> DistributionsLists { get; set; }

        public DistributionListCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<DistributionListEntry>();
        }

        public APP_DistributionList Get(int id)
        {
            // Returns null when no stored row has the requested ID.
            return Database.Execute(db => db.Table<DistributionListEntry>().FirstOrDefault(f => f.DistributionListID == id)?.Data);
        }

        protected override void LoadRemoteData()
        {
            GetFieldService().BeginFileStoreGetDistributionLists2(LoadRemoteFailed, r =>
            {
                DistributionsLists = r.Value;
                // The fetched lists are stored before FinishedUpdating runs.
                FinishedUpdating(true);
            });
        }

        protected override void SaveToCache()
        {
            Database.Execute(db =>
            {
                // Entries are built before anything is deleted, so a null DistributionsLists
                // throws before any row is removed.
                var entries = DistributionsLists.Select(x => new DistributionListEntry(x)).ToList();
                // Deleting every row before inserting leaves the table holding exactly the latest
                // fetch, with no rows left over from earlier saves.
                db.Table<DistributionListEntry>().Delete(x => true);
                db.InsertAll(entries);
            });
        }

        public override void Reset()
        {
            base.Reset();
            DistributionsLists = null;
        }

        public override void Clear()
        {
            // The table is emptied before Reset, so a later LoadFromCache finds no rows.
            Database.Execute(db => db.Table<DistributionListEntry>().Delete(x => true));
            Reset();
        }

        protected override bool LoadFromCache()
        {
            return Database.Execute(db =>
            {
                DistributionsLists = db.Table<DistributionListEntry>().Select(x => x.Data).ToList();
                // An empty table gives false even though DistributionsLists is then set to an
                // empty list.
                return DistributionsLists.Any();
            });
        }
    }
}
