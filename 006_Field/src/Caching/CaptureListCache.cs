/*
 * Keeps an in-memory list of compact capture items for a project, backed by a SQLite table of
 * CaptureItemEntry rows keyed by the item ID. The overrides supply three steps: LoadRemoteData
 * fills the list from the field service, LoadFromCache fills it from the table, and SaveToCache
 * rewrites the table from the list. UpdateItem and UpdateItemFromDatabase patch single items in
 * the table and the list. Reset drops the list, and Clear also empties the table. The list, and
 * the filtered copies made from it, are read and changed under captureLock.
 */
using Common.Caching;
using Field.Service;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Caching
{
    public class CaptureListCache : FieldAsyncProgramCacheBase
    {
        private List<APP_CaptureCompactItem> _CaptureItems;
        public List<APP_CaptureCompactItem> CaptureItems
        {
            // The lock guards swapping the list reference, and also the changes and reads of the list
            // itself made in this class.
            get { lock (captureLock) { return _CaptureItems; } }
            private set { lock (captureLock) { _CaptureItems = value; } }
        }

        public List<APP_CaptureCompactItem> Capture360Items
        {
            // Each call builds a new filtered copy, so changing the result does not touch the
            // cached list; the result is null while the list is null. Re-entering captureLock
            // through CaptureItems is allowed because C# locks are re-entrant.
            get { lock (captureLock) { return CaptureItems?.Where(x => x.Type == CaptureTypeEnum.Image360).ToList(); } }
        }

        public List<APP_CaptureCompactItem> CapturePhotoAlbumItems
        {
            get { lock (captureLock) { return CaptureItems?.Where(x => x.Type == CaptureTypeEnum.Photo).ToList(); } }
        }

        /// <summary>
        /// Shared by the property, the filtered views and the database delegates below, so list
        /// edits done inside a database callback do not interleave with readers.
        /// </summary>
        private object captureLock = new object();

        public CaptureListCache(int projectID, ExtendedSQLiteConnection database)
            : base(projectID, database)
        {
            // The table must exist before any load, save or single-item update touches it.
            CreateTableLocked<CaptureItemEntry>();
        }

        protected override async Task LoadRemoteData()
        {
            ResponseListAPP_CaptureCompactItem result = await GetFieldService().GetCaptureCompactItemsAsync();
            // Replaces the whole list reference rather than merging, so items missing from the
            // response disappear from memory until the next save.
            CaptureItems = result.Value;
        }

        protected override Task<bool> LoadFromCache()
        {
            return Database.ExecuteAsync(delegate (ExtendedSQLiteConnection db)
            {
                List<APP_CaptureCompactItem> captureItems = (from x in db.Table<CaptureItemEntry>()
                                                             select x.Data).ToList();

                // The list is set even when the table is empty, so an empty table leaves an empty
                // list while the method still reports false.
                CaptureItems = captureItems;

                if (captureItems == null)
                    return false;
                return captureItems.Any();
            });
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(delegate (ExtendedSQLiteConnection db)
            {
                // Every old row is removed before the current list is inserted, so the table ends
                // up mirroring the list exactly.
                db.DeleteAll<CaptureItemEntry>();
                lock (captureLock)
                {
                    db.InsertAll(from x in CaptureItems
                                 select new CaptureItemEntry(x), true);
                }
            });
        }

        public void UpdateItem(APP_CaptureCompactItem captureCompactItem)
        {
            if (captureCompactItem == null)
            {
                return;
            }

            Database.Execute(delegate (ExtendedSQLiteConnection db)
            {
                // Deleting by ID before inserting keeps a single row per item; the row is written
                // even when the item is not in the in-memory list.
                db.Table<CaptureItemEntry>().Delete(x => x.LocationPointID == captureCompactItem.ID);
                db.Insert(new CaptureItemEntry(captureCompactItem));

                lock (captureLock)
                {
                    // A null list gives a null index, and null >= 0 is false, so nothing changes;
                    // FindIndex returns -1 for an unknown ID, so only existing entries are
                    // replaced and new items are never appended here.
                    int? item = CaptureItems?.FindIndex((APP_CaptureCompactItem t) => t.ID == captureCompactItem.ID);
                    if (item >= 0)
                    {
                        CaptureItems[item.Value] = captureCompactItem;
                    }
                }
            });
            // Raised after the database callback returns, so listeners see both the table and the
            // list already updated.
            DispatchCacheChanged();
        }

        /// <summary>
        /// Reconciles one list entry with its table row: row and entry present replaces the entry,
        /// entry only removes it, row only appends it, neither does nothing. Unlike UpdateItem, it
        /// raises no change event.
        /// </summary>
        public void UpdateItemFromDatabase(int itemID)
        {
            Database.Execute(delegate (ExtendedSQLiteConnection db)
            {
                lock (captureLock)
                {
                    // With no loaded list there is nothing to reconcile, and the table is left as
                    // it is.
                    if (CaptureItems == null)
                    {
                        return;
                    }
                    var capturePoint = (from x in db.Table<CaptureItemEntry>().Where(x => x.LocationPointID == itemID)
                                        select x.Data).FirstOrDefault();
                    int index = CaptureItems.FindIndex((APP_CaptureCompactItem t) => t.ID == itemID);
                    bool pointIsPlaced = capturePoint != null;
                    bool pointExists = index >= 0;
                    if (pointExists && pointIsPlaced)
                    {
                        CaptureItems[index] = capturePoint;
                        return;
                    }
                    if (pointExists)
                    {
                        CaptureItems.RemoveAt(index);
                        return;
                    }
                    if (pointIsPlaced)
                    {
                        CaptureItems?.Add(capturePoint);
                    }
                }
            });
        }
        public override void Reset()
        {
            base.Reset();
            // Dropping the list means the capture properties return null until the next load.
            CaptureItems = null;
        }

        public override void Clear()
        {
            // The predicate matches every row, so the whole table is emptied before the in-memory
            // state is reset.
            Database.Execute((db) => db.Table<CaptureItemEntry>().Delete(x => true));
            Reset();
        }

        public APP_CaptureCompactItem Get(int id)
        {
            // Reads from the table, not from the in-memory list, so it returns null when no row
            // has that ID even if the list holds the item.
            return Database.Execute((db) =>
                db.Table<CaptureItemEntry>().FirstOrDefault(x => x.LocationPointID == id)?.Data);
        }
    }

    /// <summary>
    /// Table row wrapping one capture item; LocationPointID copies the item ID so lookups and
    /// deletes can filter on a plain column.
    /// </summary>
    internal class CaptureItemEntry : CacheEntry<APP_CaptureCompactItem>
    {
        public int LocationPointID { get; set; }

        /// <summary>
        /// Table&lt;T&gt; needs a parameterless constructor to build rows when reading.
        /// </summary>
        public CaptureItemEntry()
        {

        }

        public CaptureItemEntry(APP_CaptureCompactItem item)
        {
            LocationPointID = item.ID;
            Data = item;
        }
    }
}
