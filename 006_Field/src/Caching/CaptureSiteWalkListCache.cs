/*
 * Keeps one project's list of site-walk capture items in memory and mirrors it in a SQLite table
 * with one row per item. The remote load fetches the list from the field service; the cache load
 * rebuilds it from the stored rows; the save replaces every stored row with the current list.
 * Reset drops only the in-memory list, while Clear also empties the table. Reads and writes of the
 * list reference share one lock.
 */
using Common.Caching;
using Common.Utilities;
using Field.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.Caching
{
    public class CaptureSiteWalkListCache : FieldAsyncProgramCacheBase
    {
        /// <summary>
        /// Null before any load and after Reset.
        /// </summary>
        List<APP_SiteWalkCompactItem> _CaptureItems;
        public List<APP_SiteWalkCompactItem> CaptureItems
        {
            get
            {
                // The lock guards only the reference swap; callers get the live list and can
                // change its contents without holding the lock.
                lock (captureLock)
                    return _CaptureItems;
            }
            private set
            {
                lock (captureLock)
                    _CaptureItems = value;
            }
        }
        object captureLock = new object();

        public CaptureSiteWalkListCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<CaptureSiteWalkItemEntry>();
        }

        protected async override Task LoadRemoteData()
        {
            // The service call runs on the thread pool, and its Value replaces the whole list at
            // once.
            CaptureItems = await Task.Run(async () => (await GetFieldService().GetSiteWalkCaptureCompactItemsAsync()).Value);
        }

        protected async override Task<bool> LoadFromCache()
        {
            List<CaptureSiteWalkItemEntry> entries = new List<CaptureSiteWalkItemEntry>();
            await Database.ExecuteAsync(db =>
            {
                entries = db.Table<CaptureSiteWalkItemEntry>().ToList();
            });

            // An empty table gives an empty list here, because entries starts empty.
            CaptureItems = await Task.Run(() => entries.Select(x => x.Data).ToList());

            // An empty table counts as a miss, so the method returns false even though
            // CaptureItems is set.
            return CaptureItems?.Any() ?? false;
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(db =>
            {
                // Deleting and inserting in one callback means the stored rows end up as exactly
                // the current list, which must not be null here.
                db.DeleteAll<CaptureSiteWalkItemEntry>();
                db.InsertAll(CaptureItems.Select(x => new CaptureSiteWalkItemEntry(x)), true);
            });
        }

        public override void Reset()
        {
            base.Reset();
            CaptureItems = null;
        }

        public override void Clear()
        {
            Database.Execute(db =>
            {
                // The predicate matches every row, so the table is emptied.
                return db.Table<CaptureSiteWalkItemEntry>().Delete(x => true);
            });

            Reset();
        }
    }

    /// <summary>
    /// One stored row per capture item, holding the item in Data and its ID in SiteWalkPathID; the
    /// empty constructor lets SQLite create rows when reading.
    /// </summary>
    class CaptureSiteWalkItemEntry : CacheEntry<APP_SiteWalkCompactItem>
    {
        public int SiteWalkPathID { get; set; }

        public CaptureSiteWalkItemEntry() { }

        public CaptureSiteWalkItemEntry(APP_SiteWalkCompactItem item)
        {
            SiteWalkPathID = item.ID;
            Data = item;
        }
    }
}
