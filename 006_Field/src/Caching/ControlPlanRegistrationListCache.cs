/*
 * Holds a list of compact registration items for one scope: a set of control plan item IDs
 * (Folder), a zone name, a room external ID or a 3D element ID. The base class drives the
 * overridden hooks. LoadRemoteData fetches items by control plan item IDs, SaveToCache writes them
 * as rows carrying a joined ID string and a location, and LoadFromCache filters those rows by the
 * current mode. UpdateItems and UpdateRegistrations write rows outside that cycle. Registrations
 * is read and written under a lock, because it can be replaced while other code reads it.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Extensions;
using Common.Utilities;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Caching
{
    public class ControlPlanRegistrationListCache : FieldAsyncProgramCacheBase
    {
        public enum ControlPlanRegistrationListCacheMode
        {
            Folder,
            Room,
            Zone,
            Element3D
        }

        /// <summary>
        /// Guards only the reference swap of _registrations. The list's contents are not locked.
        /// </summary>
        readonly object _registrationLock = new object();

        List<int> _controlPlanItemIDs;
        public List<int> ControlPlanItemIDs
        {
            get => _controlPlanItemIDs;
            set
            {
                // This is a reference comparison. Assigning the same list instance after changing
                // it in place does not clear Registrations or reset the base.
                if (value == _controlPlanItemIDs)
                {
                    return;
                }

                _controlPlanItemIDs = value;
                Registrations = null;
                // This calls base.Reset rather than the override. The override sets
                // ControlPlanItemIDs to null, which would wipe the IDs just assigned.
                base.Reset();
            }
        }

        private List<ControlPlanRegistrationCompactItem> _registrations;
        public List<ControlPlanRegistrationCompactItem> Registrations
        {
            get
            {
                lock (_registrationLock)
                {
                    return _registrations;
                }
            }
            private set
            {
                lock (_registrationLock)
                {
                    _registrations = value;
                }
            }
        }

        /// <summary>
        /// The constructor without IDs leaves this at its default, Folder. The factory methods set
        /// it.
        /// </summary>
        public ControlPlanRegistrationListCacheMode CacheMode;

        public ControlPlanRegistrationListCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<ControlPlanRegistrationItemEntry>();
        }

        public ControlPlanRegistrationListCache(int projectID, ExtendedSQLiteConnection database, List<int> controlPlanItemIDs) : this(projectID, database)
        {
            // The ID list is assigned after the mode, through the setter, so the base state is
            // reset for the new IDs.
            CacheMode = ControlPlanRegistrationListCacheMode.Folder;
            ControlPlanItemIDs = controlPlanItemIDs;
        }

        string ZoneName;
        /// <summary>
        /// Zone, Room and Element3D caches leave ControlPlanItemIDs null. LoadRemoteData then
        /// yields an empty list and SaveToCache writes nothing, so these modes show only rows that
        /// Folder caches or UpdateItems have already stored.
        /// </summary>
        public static ControlPlanRegistrationListCache CreateForZone(int projectID, ExtendedSQLiteConnection database, string zoneName)
        {
            var item = new ControlPlanRegistrationListCache(projectID, database);
            item.CacheMode = ControlPlanRegistrationListCacheMode.Zone;
            item.ZoneName = zoneName;
            return item;
        }

        string RoomExternalID;
        public static ControlPlanRegistrationListCache CreateForRoom(int projectID, ExtendedSQLiteConnection database, string roomExternalID)
        {
            var item = new ControlPlanRegistrationListCache(projectID, database);
            item.CacheMode = ControlPlanRegistrationListCacheMode.Room;
            item.RoomExternalID = roomExternalID;
            return item;
        }

        string ElementUniqueID;
        public static ControlPlanRegistrationListCache CreateForElement3D(int projectID, ExtendedSQLiteConnection database, string elementUniqueID)
        {
            var item = new ControlPlanRegistrationListCache(projectID, database);
            item.CacheMode = ControlPlanRegistrationListCacheMode.Element3D;
            item.ElementUniqueID = elementUniqueID;
            return item;
        }

        public IEnumerable<ControlPlanRegistrationCompactItem> GetRegistrations(int controlPlanItemID)
        {
            // Returns null when nothing is loaded. Items whose ID list is null are excluded rather
            // than throwing.
            return Registrations?.Where(c => c.ControlPlanItemIDs?.Contains(controlPlanItemID) ?? false);
        }

        void UpdateColors()
        {
            // Skip out right away if there is no data to look through (and by extension, nothing to update)
            if (Registrations is null || Registrations is null || !Registrations.Any())
            {
                return;
            }

            // With an empty outbox, no item can be pending sync, so the loop is skipped.
            var outboxIDs = Outbox<ControlPlanRegistrationAction>.Instance.GetAllActionIDs();
            if (!outboxIDs.Any())
            {
                return;
            }

            // If we find an item with a 0 ID (new item) or an ID that's in the outbox, update the color to reflect needing to sync
            foreach (var item in Registrations)
            {
                // The color is set on the loaded items in place. Items not matched keep their
                // current color.
                if (item.ID == 0 || outboxIDs.Contains(item.ID))
                {
                    item.StatusColor = CalbedexColors.ColorToUInt(CalbedexColors.BlueDark);
                }
            }
        }

        public void UpdateRegistrations(List<int> controlPlanItemIDs)
        {
            // The results arrive in the callback. Rows are written and listeners notified only
            // when the service returns at least one item.
            GetFieldService().BeginGetControlPlanRegistrationCompactItem(controlPlanItemIDs, (ex, xe) =>
            {

            }, r =>
            {
                // If no items, don't do anything
                var items = r.Value;
                if (items is null || !items.Any())
                {
                    return;
                }

                UpdateItems(items);

                // Listeners are told only after the rows are stored, so a reload sees the new
                // data.
                DispatchCacheChanged();
            });
        }

        public void UpdateItems(List<ControlPlanRegistrationCompactItem> items)
        {
            Database.Execute(db =>
            {
                // First, clear out items to be updated (limited to batches due to sqlite limits)
                items.Select(x => ControlPlanUtilities.GetStringItemIDs(x.ControlPlanItemIDs)).ToList().BatchForEach(50, batchIDs =>
                {
                    // A row is removed only when its stored ID string equals an incoming item's
                    // joined string exactly. A row whose ID set merely overlaps is kept.
                    db.Table<ControlPlanRegistrationItemEntry>().Delete(x => batchIDs.Contains(x.ControlPlanItemIDs));
                });

                // Then, insert new items
                db.InsertAll(items.Select(item => new ControlPlanRegistrationItemEntry(item)), true);
            });

            // Poke, but only updating the registrations
            Poke(false, true);
        }

        protected override async Task LoadRemoteData()
        {
            // If no ids are given, clear the cache and complete the request
            if (ControlPlanItemIDs is null || !ControlPlanItemIDs.Any())
            {
                // An empty list rather than null, so SaveToCache can map it and LoadFromCache
                // callers see no items.
                Registrations = new List<ControlPlanRegistrationCompactItem>();
                return;
            }

            // Uses the slow service, unlike UpdateRegistrations. The whole ID list goes in one
            // request.
            var response = await GetFieldSlowService().GetControlPlanRegistrationCompactItemAsync(ControlPlanItemIDs);
            Registrations = response.Value;
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(db =>
            {
                // Clear out current data (since we're replacing it)
                if (ControlPlanItemIDs != null)
                {
                    foreach (var controlPlanItemID in ControlPlanItemIDs)
                    {
                        var paddedControlPlanItemID = ControlPlanUtilities.PadWithItemIDSeparator(controlPlanItemID);
                        // Deletes every row whose stored ID string contains the padded form of
                        // this ID. A row listing several items goes when any of them is reloaded.
                        db.Table<ControlPlanRegistrationItemEntry>().Delete(entry => entry.ControlPlanItemIDs.Contains(paddedControlPlanItemID));
                    }
                }

                // Every loaded item is written back, including those just deleted by the step
                // above, so the table ends up matching the remote result.
                var nodeEntries = Registrations.Select(x => new ControlPlanRegistrationItemEntry(x)).ToList();
                db.InsertAll(nodeEntries, true);
            });
        }

        protected override async Task<bool> LoadFromCache()
        {
            Registrations = await Database.ExecuteAsync(db =>
            {
                var result = new List<ControlPlanRegistrationCompactItem>();
                switch (CacheMode)
                {
                    case ControlPlanRegistrationListCacheMode.Folder:
                        {
                            // Load all items that match the target IDs
                            if (ControlPlanItemIDs != null)
                            {
                                // Folder mode builds one string from all requested IDs. A row
                                // matches when its stored ID string occurs inside that string.
                                var ids = ControlPlanUtilities.GetStringItemIDs(ControlPlanItemIDs);
                                var data = db.Table<ControlPlanRegistrationItemEntry>()
                                    .Where(x => ids.Contains(x.ControlPlanItemIDs))
                                    .ToList()
                                    .Select(x => x.Data).ToList();
                                result.AddRange(data);
                            }
                            break;
                        }

                    case ControlPlanRegistrationListCacheMode.Zone:
                        {
                            var data = db.Table<ControlPlanRegistrationItemEntry>()
                                .Where(x => x.Zones != null && x.Zones.Contains(ZoneName))
                                .ToList()
                                .Select(x => x.Data).ToList();
                            result.AddRange(data);
                            break;
                        }

                    case ControlPlanRegistrationListCacheMode.Room:
                        {
                            var data = db.Table<ControlPlanRegistrationItemEntry>()
                                .Where(x => x.RoomExternalID == RoomExternalID)
                                .ToList()
                                .Select(x => x.Data).ToList();
                            result.AddRange(data);
                            break;
                        }

                    case ControlPlanRegistrationListCacheMode.Element3D:
                        {
                            var data = db.Table<ControlPlanRegistrationItemEntry>()
                                .Where(x => x.ElementUniqueID == ElementUniqueID)
                                .ToList()
                                .Select(x => x.Data).ToList();
                            result.AddRange(data);
                            break;
                        }
                }

                return result;
            });

            // True only when at least one row matched. Null or empty gives false.
            return Registrations?.Any() ?? false;
        }

        /// <summary>
        /// Row type, with location columns filled by SetLocation. The parameterless constructor
        /// lets SQLite build rows when reading.
        /// </summary>
        class ControlPlanRegistrationItemEntry : LocationCacheEntry<ControlPlanRegistrationCompactItem>
        {
            /// <summary>
            /// Lookup key for Get. New items with ID 0 can share this value, and Get then returns
            /// the first of them.
            /// </summary>
            public int RegistrationID { get; set; }

            /// <summary>
            /// The item's control plan item IDs joined into one string, matched by UpdateItems,
            /// SaveToCache and LoadFromCache.
            /// </summary>
            public string ControlPlanItemIDs { get; set; }

            public ControlPlanRegistrationItemEntry()
            {
                
            }

            public ControlPlanRegistrationItemEntry(ControlPlanRegistrationCompactItem item)
            {
                RegistrationID = item.ID;
                ControlPlanItemIDs = ControlPlanUtilities.GetStringItemIDs(item.ControlPlanItemIDs);
                Data = item;
                SetLocation(item.Location);
            }
        }

        public ControlPlanRegistrationCompactItem Get(int registrationID)
        {
            // Reads the table directly, so it can find rows stored by any cache instance, not just
            // this one's Registrations.
            return Database.Execute(db => db.Table<ControlPlanRegistrationItemEntry>().FirstOrDefault(x => x.RegistrationID == registrationID)?.Data);
        }

        public override void Reset()
        {
            base.Reset();
            // Going through the setter calls base.Reset again, unless the IDs were already null.
            ControlPlanItemIDs = null;
            Registrations = null;
        }

        public override void Clear()
        {
            Database.Execute(db =>
            {
                // Deletes rows for every scope, not only this instance's, then drops the in-memory
                // state.
                return db.Table<ControlPlanRegistrationItemEntry>().Delete(x => true);
            });

            Reset();
        }
    }
}
