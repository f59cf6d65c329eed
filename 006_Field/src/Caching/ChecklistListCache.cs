/*
 * Keeps the compact checklist items for one scope in local SQLite tables and reloads them from the
 * field service, with the scope set by CacheMode. The scopes are a folder of type identifiers, a
 * zone, a room, a 3D element, or a custom filtered view. LoadFromCache, LoadRemoteData and
 * SaveToCache all branch on the same mode and fill or persist the lock-guarded Checklists list.
 * Single rows can later be rewritten by checklist ID through UpdateItem, UpdateItems and
 * UpdateItemFromDatabase. Custom filter mode also stores the view's checklist IDs in a second
 * table, so the view can be rebuilt from the database alone.
 */
using Field.Service;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Common.Utilities;
using Calbedex.GIS.Mobile;
using System.Runtime.CompilerServices;
using Common.Caching.Synchronization;
using SQLite;
using System.Xml.Serialization;
using Common;
using FieldServiceCL;
using Common.Caching;
using System.Threading.Tasks;
using System.Linq;
using Field.Utilities;
using Common.Extensions;
using Field.Caching.Synchronization;
using Field.Models;

namespace Field.Caching {
    /// <summary>
    /// Only Folder mode reads Identifiers. The other modes use the zone, room, element or view
    /// fields, which the static factory methods set.
    /// </summary>
    public class ChecklistListCache : FieldAsyncProgramCacheBase {
        private List<ChecklistTypeIdentifier> _Identifiers;
        public ChecklistListCacheMode CacheMode = ChecklistListCacheMode.Folder;
        public int BaseBuildingID = 0;
        private int ViewID = 0;
        private string ZoneName = null;
        private string RoomExternalID = null;
        private string ElementUniqueID = null;
        private bool IncludeControlPlans;
        /// <summary>
        /// The equality check compares references, so assigning a different list with the same
        /// contents still clears Checklists and resets the base cache.
        /// </summary>
        public List<ChecklistTypeIdentifier> Identifiers {
            get { return _Identifiers; }
            set {
                if (value == _Identifiers)
                    return;
                _Identifiers = value;
                Checklists = null;
                base.Reset();
            }
        }
        /// <summary>
        /// Wraps a single identifier in a one-element list, and assigning null clears Identifiers.
        /// Both go through the Identifiers setter, so either one resets the loaded data.
        /// </summary>
        public ChecklistTypeIdentifier TypeIdentifier {
            get {
                return Identifiers?.FirstOrDefault();
            }
            set {
                Identifiers = value != null ? new List<ChecklistTypeIdentifier>()
                {value } : null;
            }
        }

        private bool HasIdentifiers {
            get => Identifiers?.Any() == true;
        }

        private List<ChecklistCompactItem> _Checklists;
        /// <summary>
        /// The lock covers only reading and swapping the list reference. Code that edits the list's
        /// contents, such as UpdateColors, UpdateItem and UpdateItemFromDatabase, does so outside
        /// this lock.
        /// </summary>
        private object checklistLock = new object();
        public List<ChecklistCompactItem> Checklists {
            get {
                lock (checklistLock) {
                    return _Checklists;
                }
            }
            private set {
                lock (checklistLock) {
                    _Checklists = value;
                }
            }
        }

        /// <summary>
        /// Creates both tables before any load or save touches them. With the default Folder mode
        /// and no identifiers, loads yield an empty list.
        /// </summary>
        public ChecklistListCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database) {
            CreateTableLocked<ChecklistItemEntry>();
            CreateTableLocked<CustomChecklistFilterEntry>();
        }

        public ChecklistListCache(int projectID, ExtendedSQLiteConnection database, List<ChecklistTypeIdentifier> identifiers = null) : this(projectID, database) {
            // ToList copies the caller's list, so later edits to it do not change this cache's
            // scope.
            Identifiers = identifiers?.ToList();
            CacheMode = ChecklistListCacheMode.Folder;
        }

        public static ChecklistListCache CreateForRoom(int projectID, ExtendedSQLiteConnection database, int baseBuildingID, string roomExternalID, bool includeControlPlans) {
            // Object initializers run after the constructor, so Identifiers stays null and only
            // the mode-specific fields are set.
            return new ChecklistListCache(projectID, database) {
                CacheMode = ChecklistListCacheMode.Room, BaseBuildingID = baseBuildingID,
                RoomExternalID = roomExternalID, IncludeControlPlans = includeControlPlans,
            };
        }

        public static ChecklistListCache CreateForZone(int projectID, ExtendedSQLiteConnection database, string zoneName, bool includeControlPlans) {
            return new ChecklistListCache(projectID, database) {
                CacheMode = ChecklistListCacheMode.Zone, ZoneName = zoneName,
                IncludeControlPlans = includeControlPlans,
            };
        }

        public static ChecklistListCache CreateForElement3D(int projectID, ExtendedSQLiteConnection database, int baseBuildingID, string elementUniqueID, bool includeControlPlans) {
            return new ChecklistListCache(projectID, database) {
                CacheMode = ChecklistListCacheMode.Element3D, BaseBuildingID = baseBuildingID,
                ElementUniqueID = elementUniqueID, IncludeControlPlans = includeControlPlans,
            };
        }

        public static ChecklistListCache CreateForCustomFilter(int projectID, ExtendedSQLiteConnection database, int viewID) {
            return new ChecklistListCache(projectID, database) {
                CacheMode = ChecklistListCacheMode.CustomFilter, ViewID = viewID
            };
        }

        /// <summary>
        /// Recolors items with pending outbox actions before filtering. It returns null, not an
        /// empty sequence, when nothing is loaded.
        /// </summary>
        public IEnumerable<ChecklistCompactItem> GetChecklists(ChecklistStatusEnum status) {
            UpdateColors();
            return Checklists?.Where(x => x?.Status == status);
        }

        /// <summary>
        /// A null result means the list was never loaded, which callers can tell apart from a count
        /// of zero.
        /// </summary>
        public int? GetCount(ChecklistFilter filter) {
            return Checklists?.Count(filter.IncludeItem);
        }

        /// <summary>
        /// Marks items dark blue if their ID is 0 or if any ChecklistAction for that ID is still in
        /// the outbox. The cached objects are changed in place, and items are not set back to
        /// another color here.
        /// </summary>
        private void UpdateColors() {
            if (Checklists?.Any() != true)
                return;

            var IDs = Outbox<ChecklistAction>.Instance.GetAllActionIDs();
            if (!IDs.Any())
                return;

            foreach (var item in Checklists) {
                if (item.ID == 0 || IDs.Contains(item.ID))
                    item.StatusColor = CalbedexColors.ColorToUInt(CalbedexColors.BlueDark);
            }
        }


        /// <summary>
        /// Reports true only for a non-empty list, so an empty scope looks the same as a scope that
        /// was never cached.
        /// </summary>
        protected override async Task<bool> LoadFromCache() {
            Checklists = await Database.ExecuteAsync(delegate (ExtendedSQLiteConnection db) {
                var result = new List<ChecklistCompactItem>();

                switch (CacheMode) {
                    case ChecklistListCacheMode.Folder:
                        if (HasIdentifiers) {
                            foreach (var identifier in Identifiers) {
                                List <ChecklistCompactItem> checklists;

                                if (identifier.ControlPlanItemID != null) {
                                    // The padded ID is matched with Contains against the
                                    // ControlPlanItemIDs string that GetStringItemIDs wrote when
                                    // the row was saved.
                                    var identifierControlPlanItemID = ControlPlanUtilities.PadWithItemIDSeparator(identifier.ControlPlanItemID);
                                    checklists = db.Table<ChecklistItemEntry>().
                                        Where(entry => entry.TypeID == identifier.TypeID &&
                                                       entry.ControlPlanItemIDs.Contains(identifierControlPlanItemID)).
                                        Select(x => x.Data).ToList();
                                } else {
                                    checklists = db.Table<ChecklistItemEntry>()
                                        .Where(entry => entry.TypeID == identifier.TypeID &&
                                                        entry.WorkPackageID == identifier.WorkPackageID &&
                                                        entry.WorkFlowID == identifier.WorkFlowID)
                                        .Select(x => x.Data).ToList();
                                }
                                // Results from each identifier are appended in turn, so the list
                                // follows the order of Identifiers.
                                result.AddRange(checklists);
                            }
                        }
                        break;
                    case ChecklistListCacheMode.Zone:
                        // Rows with null Zones are skipped. Rows with a nonzero ControlPlanID are
                        // kept only when IncludeControlPlans is set, and the same rule applies in
                        // Room and Element3D mode.
                        result = db.Table<ChecklistItemEntry>().
                                    Where(x => (IncludeControlPlans || x.ControlPlanID == 0) && x.Zones != null && x.Zones.Contains(ZoneName)).
                                    Select(x => x.Data).ToList();
                        break;
                    case ChecklistListCacheMode.Room:
                        result = db.Table<ChecklistItemEntry>().
                                    Where(x => (IncludeControlPlans || x.ControlPlanID == 0) && x.RoomExternalID == RoomExternalID).
                                    Select(x => x.Data).ToList();
                        break;
                    case ChecklistListCacheMode.Element3D:
                        result = db.Table<ChecklistItemEntry>().
                                    Where(x => (IncludeControlPlans || x.ControlPlanID == 0) && x.ElementUniqueID == ElementUniqueID).
                                    Select(x => x.Data).ToList();
                        break;
                    case ChecklistListCacheMode.CustomFilter:
                        // If no ID list was saved for this view, result stays the empty list and
                        // the load reports false.
                        var filterEntry = db.Table<CustomChecklistFilterEntry>().FirstOrDefault(entry => entry.ViewID == ViewID);
                        if (filterEntry != null) {
                            var checklistIDs = filterEntry.Data.ChecklistIDs;
                            // The first ToList runs the SQL query, and Data is then read from the
                            // fetched rows in memory.
                            result = db.Table<ChecklistItemEntry>().Where(entry => checklistIDs.Contains(entry.ChecklistID)).ToList().Select(entry => entry.Data).ToList();
                        }
                        break;
                }
                return result;
            });

            return Checklists?.Any() == true;
        }

        protected override async Task LoadRemoteData() {
            // Returns without touching Checklists once the cache is disposed.
            if (IsDisposed)
                return;

            var result = new List<ChecklistCompactItem>();

            switch (CacheMode) {
                case ChecklistListCacheMode.Folder:
                    if (HasIdentifiers)
                        result = (await GetFieldSlowService().GetChecklistCompactItems5Async(Identifiers)).Value;
                    break;
                case ChecklistListCacheMode.Room:
                    result = (await GetFieldSlowService().GetChecklistItemsForRoom2Async(RoomExternalID, BaseBuildingID)).Value;
                    break;
                case ChecklistListCacheMode.Zone:
                    result = (await GetFieldSlowService().GetChecklistItemsForZoneAsync(ZoneName)).Value;
                    break;
                case ChecklistListCacheMode.Element3D:
                    result = (await GetFieldSlowService().GetChecklistItemsForElementAsync(ElementUniqueID, BaseBuildingID)).Value;
                    break;
                case ChecklistListCacheMode.CustomFilter:
                    result = (await GetFieldSlowService().GetChecklistItemsForViewIDAsync(ViewID)).Value;
                    break;
            }


            // The service result replaces the whole list instead of being merged into it.
            Checklists = result;
        }


        /// <summary>
        /// Old rows must be deleted before the insert. Folder mode deletes by the same identifier
        /// criteria that LoadFromCache queries with, so the next load sees exactly the fresh server
        /// set.
        /// </summary>
        protected override Task SaveToCache() {
            return Database.ExecuteAsync((ExtendedSQLiteConnection db) => {
                // 1. Remove old entries
                // ===============================
                if (CacheMode == ChecklistListCacheMode.Folder) {
                    if (HasIdentifiers) {
                        // Every entry, which matches any of identifiers
                        foreach (var identifier in Identifiers) {
                            if (identifier.ControlPlanItemID != null) {
                                var identifierControlPlanItemID = ControlPlanUtilities.PadWithItemIDSeparator(identifier.ControlPlanItemID);
                                db.Table<ChecklistItemEntry>().
                                    Delete(entry => entry.TypeID == identifier.TypeID &&
                                                    entry.ControlPlanItemIDs.Contains(identifierControlPlanItemID));
                            } else {
                                db.Table<ChecklistItemEntry>().
                                    Delete(entry => entry.TypeID == identifier.TypeID &&
                                                    entry.WorkPackageID == identifier.WorkPackageID &&
                                                    entry.WorkFlowID == identifier.WorkFlowID);
                            }
                        }
                    }
                } else {
                    // Outside Folder mode, only rows whose checklist ID is in the fresh list are
                    // deleted. The IDs are sent in batches of 50.
                    var identifiers = Checklists.Select(checklist => checklist.ID).ToList();
                    identifiers.BatchForEach(50, (List<int> ids) => {
                        db.Table<ChecklistItemEntry>().
                            Delete(entry => ids.Contains(entry.ChecklistID));
                    });
                }

                if (CacheMode == ChecklistListCacheMode.CustomFilter) {
                    // Replaces the saved ID list for this view, so the custom-filter branch of
                    // LoadFromCache rebuilds the same items.
                    db.Table<CustomChecklistFilterEntry>().Delete(entry => entry.ViewID == ViewID);
                    db.Insert(new CustomChecklistFilterEntry(Checklists,ViewID));
                }

                // 2. Insert new entries
                // ===============================
                db.InsertAll(Checklists.Select(x => new
                    ChecklistItemEntry(x)), true);
            });
        }

        /// <summary>
        /// A null item is ignored. Otherwise its row is replaced, and the in-memory copy is swapped
        /// if it is already loaded.
        /// </summary>
        public void UpdateItem(ChecklistCompactItem checklistCompactItem) {
            if (checklistCompactItem == null)
                return;

            this.Database.Execute((ExtendedSQLiteConnection db) => {
                // 1. Remove old entry for this checklist item
                // ===============================
                db.Table<ChecklistItemEntry>().Delete(x => x.ChecklistID == checklistCompactItem.ID);

                // 2. Add new entry
                // ===============================
                db.Insert(new ChecklistItemEntry(checklistCompactItem));

                // 3. Update the cache
                // ===============================

                var index = Checklists?.FindIndex(t => t.ID == checklistCompactItem.ID);

                // index is a nullable int, and null >= 0 is false. So nothing is replaced when
                // Checklists is null or the item was not found.
                if (index >= 0)
                    Checklists[(int) index] = checklistCompactItem;
            });
            // Raised even when the item was only written to the table and not to the loaded list.
            DispatchCacheChanged();
        }

        /// <summary>
        /// Makes the loaded list match the table row for one ID. Unlike UpdateItem, it raises no
        /// cache-changed event.
        /// </summary>
        public void UpdateItemFromDatabase(int itemID) {
            this.Database.Execute((ExtendedSQLiteConnection db) => {
                var dbItem = db.Table<ChecklistItemEntry>().
                    Where(x => x.ChecklistID == itemID).Select(x => x.Data).FirstOrDefault();

                // 2. Update the cache
                // ===============================
                var index = Checklists?.FindIndex(t => t.ID == itemID) ?? -1;

                // foundDb is true when the item is in the in-memory list, and foundCache when a
                // table row exists. For example, with no row but a list index of 3, the item at
                // index 3 is removed.
                var foundDb = index >= 0;
                var foundCache = dbItem != null;

                if (foundCache && foundDb) {
                    Checklists[index] = dbItem;
                } else if(foundDb) {
                    // Checklists cannot be null here, because a non-negative index could only come
                    // from it.
                    Checklists.RemoveAt(index);
                } else if(foundCache) {
                    // An item that has a row but is not yet in the list is appended. Nothing
                    // happens if no list is loaded.
                    Checklists?.Add(dbItem);
                }
            });
        }

        /// <summary>
        /// Leaves CacheMode, RoomExternalID, ViewID and BaseBuildingID unchanged. Setting
        /// Identifiers to null calls base.Reset again if identifiers were present.
        /// </summary>
        public override void Reset() {
            base.Reset();
            Identifiers = null;
            Checklists = null;
            ZoneName = null;
            ElementUniqueID = null;
        }

        public override void Clear() {
            // Deletes every row in both tables, not only the rows for this cache's scope.
            Database.Execute((db) => db.Table<ChecklistItemEntry>().Delete(x => true));
            Database.Execute((db) => db.Table<CustomChecklistFilterEntry>().Delete(x => true));
            Reset();
        }

        public void UpdateChecklists(List<int> checklistIDs, int typeID) {
            // Errors are ignored by the empty handler, and a null or empty response leaves both
            // table and list unchanged.
            GetFieldService().BeginGetChecklistCompactItemsByIDs(checklistIDs, typeID, (ex, xe) => { },
                delegate (ResponseListChecklistCompactItem r) {
                    var result = r.Value;
                    if (result?.Any() != true)
                        return;

                    UpdateItems(result);
                    DispatchCacheChanged();
                });
        }

        /// <summary>
        /// Rewrites only the table rows for the given items, deleting by ID in batches of 50 and
        /// then inserting. The in-memory Checklists list is not edited here.
        /// </summary>
        public void UpdateItems(List<ChecklistCompactItem> items) {
            this.Database.Execute((db) => {
                var checklistIDs2 = items.Select(x=>x.ID).ToList();
                checklistIDs2.BatchForEach(50, (batchIDs2) => {
                        db.Table<ChecklistItemEntry>().
                            Delete(x => batchIDs2.Contains(x.ChecklistID));
                    });

                db.InsertAll(items.Select(x => new
                        ChecklistItemEntry(x)), true);
            });

            Poke(false, true);
        }

        /// <summary>
        /// Reads the table, not the loaded list, so it finds any stored checklist whatever scope
        /// wrote it. It returns null when no row exists.
        /// </summary>
        public ChecklistCompactItem Get(int checklistID) {
            return this.Database.Execute((db) => {
                return db.Table<ChecklistItemEntry>().
                        FirstOrDefault(x => x.ChecklistID == checklistID)?.
                        Data;
            });
        }

        public bool Contains(ChecklistTypeIdentifier identifier) {
            return this.Identifiers.ContainsIdentifier(identifier);
        }

        public bool ContainsTypeID(int typeID) {
            // Returns false when Identifiers is null.
            return Identifiers?.Any(id => id.TypeID == typeID) == true;
        }

    }

    // Entry for a single checklist item list
    // Includes the checklists, which are being cached by identifiers
    internal class ChecklistItemEntry : LocationCacheEntry<ChecklistCompactItem> {
        /// <summary>
        /// These columns copy fields out of the item so the load and delete queries can filter on
        /// them in SQL without reading Data.
        /// </summary>
        public int ChecklistID { get; set; }
        public int TypeID { get; set; }
        public int Status { get; set; }
        public int ControlPlanID { get; set; }
        public int? WorkPackageID { get; set; }
        public int? WorkFlowID { get; set; }
        public string ControlPlanItemIDs { get; set; }

        /// <summary>
        /// SQLite-net needs a parameterless constructor to create entries when reading rows.
        /// </summary>
        public ChecklistItemEntry() { }
        public ChecklistItemEntry(ChecklistCompactItem item) {
            ChecklistID = item.ID;
            TypeID = item.TypeID;
            // The status enum is stored as its integer value.
            Status = (int)item.Status;
            ControlPlanID = item.ControlPlanID;
            WorkPackageID = item.WorkPackageID;
            WorkFlowID = item.WorkFlowID;
            // This joined string is what the Folder-mode Contains queries search with a padded
            // control plan item ID.
            ControlPlanItemIDs = ControlPlanUtilities.GetStringItemIDs(item.ControlPlanItemIDs);
            Data = item;
            SetLocation(item.Location);
        }
    }

    internal class CustomChecklistFilterList {
        public List<int> ChecklistIDs { get; set; }
        public CustomChecklistFilterList() {

        }
        public CustomChecklistFilterList(List<int> checklistIDs) {
            ChecklistIDs = checklistIDs;
        }
    }

    internal class CustomChecklistFilterEntry : CacheEntry<CustomChecklistFilterList> {
        public int ViewID { get; set; }
        public CustomChecklistFilterEntry() {

        }
        /// <summary>
        /// A null list stores an empty ID set. Loading that view then returns an empty list and
        /// reports false.
        /// </summary>
        public CustomChecklistFilterEntry(List<ChecklistCompactItem> checklists, int viewID) {
            var checklistIDs = checklists?.Select(t => t.ID).ToList() ?? new List<int>();
            ViewID = viewID;
            Data = new CustomChecklistFilterList(checklistIDs);
        }
    }
}
