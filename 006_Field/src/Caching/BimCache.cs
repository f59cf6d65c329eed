/*
 * Caches one project's BIM site, buildings, drawings and drawing-to-file mappings, both in memory
 * and in four SQLite tables (one per nested entry type). GetBimData, reached through
 * LoadRemoteData, runs a chain of callbacks: it gets site rights, refreshes the EPSG grid,
 * compares cache tags and, when the data is stale, refetches buildings, levels, rooms, hierarchies
 * and models in parallel. The service's AllCompleted callback hands the collected lists to
 * GotAllData, which replaces Buildings, merges mappings and rebuilds the lookup dictionaries.
 * Every lookup by drawing ID or external ID goes through those dictionaries.
 * UpdateCacheDictionaries rebuilds them after a cache load, a reset or a remote update, and
 * AddDrawing and RemoveDrawing patch them one drawing at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Extensions;
using Common.Utilities;
using Field.Models;
using Field.Service;
using Field.Utilities;
using RalsaRo.Util;

namespace Field.Caching
{
    class BimCache : FieldProgramCacheBase
    {
        class BuildingDataEntry : CacheEntry<BuildingData> { }
        class SiteEntry : CacheEntry<BIMProxy.ViewSite> { }
        /// <summary>
        /// Keeps DrawingID and ExternalID as their own columns beside Data, so AddDrawing,
        /// RemoveDrawing and RemoveOfflineDrawings can find rows by either key without reading the
        /// stored drawing.
        /// </summary>
        class DrawingEntry : CacheEntry<BIMProxy.ViewDrawing>
        {
            public int DrawingID { get;  set; }
            public string ExternalID { get; set; }

            /// <summary>
            /// The parameterless constructor lets the table mapper create instances when it reads
            /// rows back from Table&lt;DrawingEntry&gt;().
            /// </summary>
            public DrawingEntry()
            {
            }

            public DrawingEntry(BIMProxy.ViewDrawing viewDrawing)
            {
                DrawingID = viewDrawing.ID;
                ExternalID = viewDrawing.ExternalID;
                Data = viewDrawing;
            }
        }
        class DrawingFileMappingEntry : CacheEntry<DrawingFileMapping> { }

        /// <summary>
        /// Holds the tag fetched during GetBimData until GotAllData succeeds and promotes it to
        /// LatestCacheTag. After a failed run the saved tag stays old, so the next run fetches
        /// again.
        /// </summary>
        string currentCacheTag;
        public string LatestCacheTag { get; protected set; }

        /// <summary>
        /// Stores the GIS mapping tag that GetEPSGGrid compares with the server's tag. Reset sets
        /// it to an empty string, so any non-blank server tag differs and the grid is downloaded
        /// again.
        /// </summary>
        const string CacheTagKey = "EPSGGridCacheTag";

        public BIMProxy.ViewSite Site { get; private set; }
        public List<BuildingData> Buildings { get; private set; }
        public List<DrawingFileMapping> DrawingFileMappings { get; set; }
        public ProjectConstructionType ConstructionType { get; private set; }
        /// <summary>
        /// Drawings loaded one at a time through AddDrawing, kept apart from the drawings inside
        /// each building's hierarchy and persisted in the DrawingEntry table.
        /// </summary>
        public List<BIMProxy.ViewDrawing> Drawings { get; private set; } = new List<BIMProxy.ViewDrawing>();
        /// <summary>
        /// Filled only from each building's GetBimDrawings, so GetBuildingData and HasDrawings find
        /// only those drawings, not drawings added through AddDrawing.
        /// </summary>
        Dictionary<string, int> DrawingExternalIDBuildingBaseIDDictionary { get; set; } = new Dictionary<string, int>();
        /// <summary>
        /// Built from hierarchy drawings first and then from Drawings, so an added drawing replaces
        /// a hierarchy drawing with the same ID.
        /// </summary>
        Dictionary<int, BIMProxy.ViewDrawing> DrawingIDDrawingDictionary { get; set; } = new Dictionary<int, BIMProxy.ViewDrawing>();
        Dictionary<string, BIMProxy.ViewDrawing> DrawingExternalIDDrawingDictionary { get; set; } = new Dictionary<string, BIMProxy.ViewDrawing>();
        /// <summary>
        /// Rebuilt from DrawingFileMappings and read by GetAreaFileRevisionID.
        /// </summary>
        Dictionary<int,int> DrawingIDToAreaFileRevisionIDsDictionary { get; set; } = new Dictionary<int, int>();

        /// <summary>
        /// Set by ReadEPSGGrid from downloaded bytes or the saved grid file; it stays null until
        /// one of them exists.
        /// </summary>
        public EPSGGrid EPSGGrid;

        public BimCache(int projectID, ExtendedSQLiteConnection database) : base (projectID, database)
        {
            CreateTableLocked<BuildingDataEntry>();
            CreateTableLocked<SiteEntry>();
            CreateTableLocked<DrawingEntry>();
            CreateTableLocked<DrawingFileMappingEntry>();
        }

        /// <summary>
        /// A non-positive ID returns null. A drawing held in memory but without a
        /// Geometry.CachePath counts as a miss, so it is fetched remotely, and when offline the
        /// result is null rather than that partial drawing.
        /// </summary>
        public async Task<BIMProxy.ViewDrawing> LoadDrawingFromID(int drawingID)
        {
            if (drawingID <= 0)
            {
                return null;
            }

            BIMProxy.ViewDrawing drawing;
            if (!TryGetDrawingFromCache(drawingID, out drawing))
            {
                drawing = await LoadDrawingFromRemote(drawingID);
            }

            return drawing;
        }

        /// <summary>
        /// Looks up the owning building through the drawing-ID dictionary, so a drawing not yet
        /// known is requested with a null building BaseID. The result goes through AddDrawing,
        /// which stores it in memory and in the DrawingEntry table.
        /// </summary>
        public async Task<BIMProxy.ViewDrawing> LoadDrawingFromRemote(int drawingID)
        {
            if (!Common.DependencyServices.DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                return null;
            }

            var buildingData = GetBuildingDataByDrawingID(drawingID);
            int? buildingBaseID = buildingData?.Building?.ID;

            var drawing = await Services.WS.Bim.DrawingGetAsync(drawingID, buildingBaseID);
            AddDrawing(drawing);
            return drawing;
        }


        /// <summary>
        /// Returns true only when the drawing is present and has a non-empty Geometry.CachePath. On
        /// false, the out value can still hold a drawing that lacks geometry.
        /// </summary>
        public bool TryGetDrawingFromCache(int drawingID, out BIMProxy.ViewDrawing drawing)
        {
            DrawingIDDrawingDictionary.TryGetValue(drawingID, out drawing);

            if (drawing != null)
            {
                return !string.IsNullOrEmpty(drawing.Geometry?.CachePath);
            }
            return false;
        }

        public BIMProxy.ViewDrawing GetDrawing(string drawingExternalID)
        {
            if (string.IsNullOrEmpty(drawingExternalID))
            {
                return null;
            }
            BIMProxy.ViewDrawing drawing;
            DrawingExternalIDDrawingDictionary.TryGetValue(drawingExternalID, out drawing);
            return drawing;
        }

        /// <summary>
        /// Returns the first drawing whose level matches, in the order BuildingData.GetDrawings
        /// yields them; no revision or date comparison happens here.
        /// </summary>
        public BIMProxy.ViewDrawing GetLatestMatchingDrawing(int? buildingBaseID, string levelExternalID)
        {
            if (!buildingBaseID.HasValue || string.IsNullOrWhiteSpace(levelExternalID))
            {
                return null;
            }

            var drawings = GetBuildingData(buildingBaseID.Value)?.GetDrawings();

            if (drawings == null)
            {
                return null;
            }

            return drawings.FirstOrDefault(d => d.LevelExternalID == levelExternalID);
        }

        /// <summary>
        /// Removes any drawing with the same external ID from the list, and any with the same ID
        /// from the ID dictionary, before adding, so each drawing is held once. The table row is
        /// replaced by a delete followed by an insert, keyed on DrawingID.
        /// DrawingExternalIDBuildingBaseIDDictionary is left unchanged.
        /// </summary>
        public void AddDrawing(BIMProxy.ViewDrawing drawing)
        {
            Drawings.RemoveAll(x => x.ExternalID == drawing.ExternalID);
            DrawingIDDrawingDictionary.Remove(drawing.ID);

            Drawings.Add(drawing);
            DrawingIDDrawingDictionary[drawing.ID] = drawing;
            DrawingExternalIDDrawingDictionary[drawing.ExternalID] = drawing;

            Database.Execute(db =>
            {
                var entry = db.Table<DrawingEntry>().FirstOrDefault(d => d.DrawingID == drawing.ID);
                if (entry != null)
                {
                    db.Delete(entry);
                }
                db.Insert(new DrawingEntry(drawing));
            });
        }

        /// <summary>
        /// Besides dropping the drawing from the list, the ID dictionary and its table row (matched
        /// by ExternalID), it clears the saved level and drawing selection in the project settings
        /// and saves them, whichever drawing was selected.
        /// </summary>
        public void RemoveDrawing(BIMProxy.ViewDrawing drawing)
        {
            Drawings.RemoveAll(x => x.ExternalID == drawing.ExternalID);
            DrawingIDDrawingDictionary.Remove(drawing.ID);

            Caching.ProjectCache.Instance.Settings.LevelExternalID = string.Empty;
            Caching.ProjectCache.Instance.Settings.DrawingExternalID = string.Empty;
            Caching.ProjectCache.Instance.Settings.Save();

            Database.Execute(db =>
            {
                var entry = db.Table<DrawingEntry>().FirstOrDefault(d => d.ExternalID == drawing.ExternalID);
                if (entry != null)
                {
                    db.Delete(entry);
                }
            });
        }

        /// <summary>
        /// Removes each ID from memory first, then deletes all matching table rows in one Delete
        /// call. An empty list changes nothing.
        /// </summary>
        public void RemoveOfflineDrawings(List<int> drawingIDs)
        {
            foreach (var drawingID in drawingIDs)
            {
                DrawingIDDrawingDictionary.Remove(drawingID);
                Drawings.RemoveAll(d => d.ID == drawingID);
            }

            Database.Execute(db =>
            {
                db.Table<DrawingEntry>().Delete(d => drawingIDs.Contains(d.DrawingID));
            });
        }

        /// <summary>
        /// Returns null for missing input or no loaded buildings, and an empty list for an unknown
        /// building or an ID not found. The helper returns the target first and then its ancestors,
        /// so the result is reversed and the root dropped. Example: root A &gt; B &gt; C with
        /// target C gives [C,B,A], then [A,B,C], then [B,C]. A top-level target therefore yields an
        /// empty list.
        /// </summary>
        public List<BIMProxy.DrawingHierarchyItem> GetDrawingPath(int buildingBaseID, string prefixedID)
        {
            if (Buildings == null || !Buildings.Any() || string.IsNullOrEmpty(prefixedID) || buildingBaseID <= 0) return null;
            var buildingData = GetBuildingData(buildingBaseID);

            var path = new List<BIMProxy.DrawingHierarchyItem>();

            if (buildingData == null)
            {
                return path;
            }

            GetDrawingPath(buildingData.DrawingHierarchy, path, prefixedID);

            if (path.Count > 0)
            {
                path.Reverse();
                path.RemoveAt(0);
            }

            return path;
        }

        /// <summary>
        /// A depth-first search that compares prefixed IDs. A match is appended first, and each
        /// ancestor is appended as the recursion unwinds after a child search returns true; the
        /// first match found stops the search.
        /// </summary>
        bool GetDrawingPath(List<BIMProxy.DrawingHierarchyItem> tree, List<BIMProxy.DrawingHierarchyItem> path, string prefixedID)
        {
            if (tree == null) return false;

            foreach (var d in tree)
            {
                if (BimDrawing.GetPrefixedID(d) == prefixedID)
                {
                    path.Add(d);
                    return true;
                }

                if (d.Children != null && d.Children.Any() && GetDrawingPath(d.Children, path, prefixedID))
                {
                    path.Add(d);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refreshes with no buildings forced to reload rooms.
        /// </summary>
        protected override void LoadRemoteData()
        {
            GetBimData();
        }

        /// <summary>
        /// The passed BaseIDs force a reload of any listed building whose rooms are not marked
        /// complete, even when the cache tags match.
        /// </summary>
        public void GetBimData(List<int> includeRoomsForBuildingBaseIDs = null)
        {
            LatestCacheTag = LoadValue<string>("LatestCacheTag");

            var service = Services.WS.BimSlowCall;
            var fieldService = GetFieldService();
            List<BuildingData> updatedBuildings = null;
            BIMProxy.ViewSite updatedSite = null;
            List<DrawingFileMapping> updatedFileDrawingMapping = null;
            bool shouldUpdateRooms = false;

            // Assigned before any Begin call. The lambda reads the captured locals when it runs,
            // so it sees the lists assigned in the cache-tag callback. On the unchanged branch
            // updatedBuildings stays null, and GotAllData returns without touching state.
            service.AllCompleted = (a, b) =>
            {
                GotAllData(updatedBuildings, updatedSite, updatedFileDrawingMapping);
            };

            var allHierarchyDrawingIDs = new List<int>();

            service.BeginSiteRightsGet(LoadRemoteFailed, (siteRight) =>
            {
                if (siteRight == null)
                {
                    // Null site rights end the chain with an exception rather than a partial load.
                    throw new Exception("No site rights");
                }

                // Runs on every call, before the cache-tag check, so the grid can update even when
                // the BIM data is current.
                GetEPSGGrid(siteRight.SiteID, service, fieldService);

                service.BeginCacheTagGet2(siteRight.SiteID, null, LoadRemoteFailed, (cacheTag) =>
                {
                    if (includeRoomsForBuildingBaseIDs != null && Buildings != null)
                    {
                        // An unknown building yields null, and null != true, so a requested
                        // building that is not yet cached also forces an update.
                        shouldUpdateRooms = includeRoomsForBuildingBaseIDs.Any(b => GetBuildingData(b)?.HasRoomsForAllLevels != true);
                    }

                    // Refetches when the server tag is empty, no tag was saved, the tags differ,
                    // no buildings are loaded (as after Reset), or rooms were requested. Otherwise
                    // only FinishedUpdating(false) runs.
                    if ((string.IsNullOrEmpty(cacheTag) || LatestCacheTag == null || cacheTag != LatestCacheTag
                        || Buildings == null || !Buildings.Any()) || shouldUpdateRooms)
                    {
                        currentCacheTag = cacheTag;
                        updatedBuildings = new List<BuildingData>();

                        try
                        {
                            updatedSite = service.SiteGet(siteRight.SiteID);
                            var bimTag = UserCache.Instance.ProjectItemCache.CurrentProject.BimTag;
                            var rbuildings = service.BuildingGetForSite2(updatedSite.ID, true, bimTag, false);

                            var rbuildingtransforms = service.BuildingTransformGetForSite(updatedSite.ID);

                            // Handles up to four buildings at once. The shared lists are plain
                            // List<T>, so every Add goes through a lock on that list.
                            Parallel.ForEach(rbuildings, new ParallelOptions { MaxDegreeOfParallelism = 4 }, building =>
                            {
                                var buildingData = GetBuildingData(building.BaseID);
                                string buildingCacheTag = service.CacheTagGet2(siteRight.SiteID, building.BaseID);

                                // Reuses a cached building when its own tag matches the server's,
                                // only refreshing its transform, unless rooms were requested for
                                // it. In that case it falls through and is rebuilt.
                                if (buildingData != null && buildingCacheTag != null && buildingData.LatestCacheTag == buildingCacheTag)
                                {
                                    if (includeRoomsForBuildingBaseIDs?.Contains(building.BaseID) != true)
                                    {
                                        lock (updatedBuildings)
                                        {
                                            buildingData.Transform = rbuildingtransforms.FirstOrDefault(t => building.BuildingTransformID == t.ID);
                                            updatedBuildings.Add(buildingData);
                                        }

                                        return;
                                    }
                                }

                                // The new building is added to the shared list before its levels,
                                // rooms, hierarchy and models are filled in; those are assigned
                                // later on the same object.
                                var newBuildingData = new BuildingData
                                {
                                    Building = building,
                                    Rooms = null,
                                    Transform = rbuildingtransforms.FirstOrDefault(t => building.BuildingTransformID == t.ID),
                                    LatestCacheTag = buildingCacheTag
                                };
                                lock (updatedBuildings)
                                {
                                    updatedBuildings.Add(newBuildingData);
                                }

                                newBuildingData.Levels = service.LevelGetForBuilding(building.ID, true);

                                // A null level list is treated as empty.
                                foreach (var level in newBuildingData.Levels ?? new List<BIMProxy.ViewLevel>())
                                {
                                    if (level.CanContainRooms())
                                    {
                                        // Room results arrive through callbacks that can run after
                                        // this loop. Rooms is therefore created lazily under
                                        // BuildingData.RoomLock, the same lock
                                        // SaveBuildingsToCache takes while writing.
                                        service.BeginRoomGetForLevel(level.ID, LoadRemoteFailed, rr =>
                                        {
                                            lock (BuildingData.RoomLock)
                                            {
                                                if (newBuildingData.Rooms == null) newBuildingData.Rooms = new List<RoomData>();
                                                newBuildingData.Rooms.Add(new RoomData
                                                {
                                                    LevelID = level.ID,
                                                    HasRooms = rr.Rooms.Any(),
                                                    Room2Site = rr.Room2Site
                                                });
                                            }
                                        });

                                        // Set as soon as the requests are issued, not when their
                                        // results arrive.
                                        newBuildingData.HasRoomsForAllLevels = true;
                                    }
                                }

                                newBuildingData.DrawingHierarchy = service.DrawingHierarchyGet(updatedSite.ID, building.BaseID, true, false, true, false, false);

                                var drawingIDs = newBuildingData.GetDrawings().Select(drawing => drawing.ID).ToList();
                                lock (allHierarchyDrawingIDs)
                                {
                                    allHierarchyDrawingIDs.AddRange(drawingIDs);
                                }

                                newBuildingData.Models = GetBuildingModelsForDrawingIDs(drawingIDs, service);
                            });

                            // Duplicates are removed so a single mapping request covers each
                            // drawing ID once.
                            var rDistinctAllHierarchyDrawingIDs = allHierarchyDrawingIDs.Distinct().ToList();
                            updatedFileDrawingMapping = fieldService.FileStoreGetDrawingFileMappings(rDistinctAllHierarchyDrawingIDs).Value;
                        }
                        catch (Exception e)
                        {
                            // Exceptions from any building, including those raised inside
                            // Parallel.ForEach, end up here. GotAllData then checks UpdateFailed
                            // before applying anything.
                            LoadRemoteFailed(e);
                        }
                    }
                    else
                    {
                        FinishedUpdating(false);
                    }
                });
            });
        }

        /// <summary>
        /// Applies a finished fetch: it pushes the site's unit and element-ID settings into static
        /// state, merges mappings, sorts buildings and rebuilds derived state. Only then does it
        /// persist the new tag and report success.
        /// </summary>
        void GotAllData(List<BuildingData> updatedBuildings, BIMProxy.ViewSite site, List<DrawingFileMapping> updatedFileDrawingMapping)
        {
            if (UpdateFailed || updatedBuildings == null)
            {
                return;
            }

            Site = site;

            Common.Caching.LuceneElementBase.IsMetric = site.IsMetric;
            Common.Caching.LuceneElementBase.BimIDProperty = site.ElementIDProperty;

            if (DrawingFileMappings == null)
            {
                DrawingFileMappings = updatedFileDrawingMapping ?? new List<DrawingFileMapping>();
            }
            else
            {
                // Drops existing mappings whose DrawingID appears in the update, then appends the
                // update, so mappings for other drawings survive. Example: existing {1,2} and
                // update {2,3} give {1,3,2'}.
                DrawingFileMappings.RemoveAll(x => updatedFileDrawingMapping.Any(y => x.DrawingID == y.DrawingID));
                DrawingFileMappings.AddRange(updatedFileDrawingMapping);
            }

            // Sorts by the numeric construction type, then by lower-cased name passed through
            // Pad10.
            Buildings = updatedBuildings
                        .OrderBy(b => (int)b.Building.ConstructionType)
                        .ThenBy(x => x.Building.Name.ToLower().Pad10())
                        .ToList();

            UpdateConstructionType();
            UpdateCacheDictionaries();

            // The tag is saved only after a successful apply, so a failed run keeps the old tag
            // and fetches again next time.
            LatestCacheTag = currentCacheTag;
            SaveValue("LatestCacheTag", LatestCacheTag);

            FinishedUpdating(true);
        }

        /// <summary>
        /// Empties all four tables and writes the current in-memory state; each InsertAll runs in
        /// its own transaction.
        /// </summary>
        protected override void SaveToCache()
        {
            Database.Execute(db =>
            {
                db.DeleteAll<BuildingDataEntry>();
                db.DeleteAll<SiteEntry>();
                db.DeleteAll<DrawingEntry>();
                db.DeleteAll<DrawingFileMappingEntry>();

                db.InsertAll(Buildings.Select(x => new BuildingDataEntry { Data = x }), runInTransaction: true);
                db.InsertAll(Drawings?.Select(x => new DrawingEntry(x)), runInTransaction: true);
                db.Insert(new SiteEntry { Data = Site });
                db.InsertAll(DrawingFileMappings.Select(x => new DrawingFileMappingEntry { Data = x }), runInTransaction: true);
            });
        }

        /// <summary>
        /// Reads all four tables, then restores static settings (only when a site exists), derived
        /// dictionaries and the EPSG grid from the saved file. It reports success only when a site
        /// row was found.
        /// </summary>
        protected override bool LoadFromCache()
        {
            Database.Execute(db =>
            {
                Buildings = db.Table<BuildingDataEntry>().Select(x => x.Data).ToList();
                Drawings = db.Table<DrawingEntry>().Select(x => x.Data).ToList();
                Site = db.Table<SiteEntry>().FirstOrDefault()?.Data;
                DrawingFileMappings = db.Table<DrawingFileMappingEntry>().Select(x => x.Data).ToList();
            });

            if (Site != null)
            {
                Common.Caching.LuceneElementBase.IsMetric = Site.IsMetric;
                Common.Caching.LuceneElementBase.BimIDProperty = Site.ElementIDProperty;
            }

            UpdateConstructionType();
            UpdateCacheDictionaries();
            ReadEPSGGrid();
            return Site != null;
        }

        /// <summary>
        /// Empties memory and rebuilds derived state. Because Buildings becomes empty, the next
        /// GetBimData always refetches, and clearing CacheTagKey makes it download the grid again.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            Buildings?.Clear();
            Drawings.Clear();
            Site = null;
            DrawingFileMappings?.Clear();
            UpdateConstructionType();
            UpdateCacheDictionaries();
            SaveValue(CacheTagKey, "");
        }

        /// <summary>
        /// Empties the tables first and then resets memory, so neither holds old data afterwards.
        /// </summary>
        public override void Clear()
        {
            Database.Execute(db =>
            {
                db.DeleteAll<BuildingDataEntry>();
                db.DeleteAll<SiteEntry>();
                db.DeleteAll<DrawingEntry>();
                db.DeleteAll<DrawingFileMappingEntry>();
            });

            Reset();
        }

        /// <summary>
        /// Runs on a background task and holds RoomLock, so room callbacks cannot change Rooms
        /// while buildings are written. Only the buildings table is rewritten.
        /// </summary>
        public Task SaveBuildingsToCache()
        {
            return Task.Run(() => {
                lock (BuildingData.RoomLock)
                {
                    Database.Execute(db => {
                        db.DeleteAll<BuildingDataEntry>();
                        db.InsertAll(Buildings.Select(x => new BuildingDataEntry { Data = x }), runInTransaction: true);
                    });
                }
            });
        }

        /// <summary>
        /// Null means no site is loaded yet. Otherwise the result is true only if some building's
        /// BIM drawing was mapped to it.
        /// </summary>
        public bool? HasDrawings => Site == null ? (bool?)null : DrawingExternalIDBuildingBaseIDDictionary.Any();

        /// <summary>
        /// Returns null when buildings are not loaded or no building has that BaseID.
        /// </summary>
        public BuildingData GetBuildingData(int buildingBaseID)
        {
            return Buildings?.FirstOrDefault(x => x.Building.BaseID == buildingBaseID);
        }

        public BuildingData GetBuildingData(BIMProxy.ViewDrawing drawing)
        {
            return GetBuildingData(drawing.ExternalID);
        }

        /// <summary>
        /// Resolves through the external-ID map, which holds only drawings from GetBimDrawings.
        /// </summary>
        public BuildingData GetBuildingData(string drawingExternalID)
        {
            if (string.IsNullOrWhiteSpace(drawingExternalID))
            {
                return null;
            }

            if (DrawingExternalIDBuildingBaseIDDictionary.TryGetValue(drawingExternalID, out int buildingBaseID))
            {
                return GetBuildingData(buildingBaseID);
            }

            return null;
        }

        /// <summary>
        /// Takes two lookups: drawing ID to drawing, then the drawing's external ID to its
        /// building. An unknown ID at either step returns null.
        /// </summary>
        public BuildingData GetBuildingDataByDrawingID(int drawingID)
        {
            if (drawingID <= 0)
            {
                return null;
            }

            if (DrawingIDDrawingDictionary.TryGetValue(drawingID, out var drawing))
            {
                return GetBuildingData(drawing.ExternalID);
            }

            return null;
        }

        /// <summary>
        /// The BaseID must belong to a loaded building, because the result of GetBuildingData is
        /// dereferenced directly. It returns false while rooms are unloaded and true once any level
        /// reported rooms.
        /// </summary>
        public bool BuildingHasRooms(int buildingBaseID)
        {
            var roomDataList = GetBuildingData(buildingBaseID).Rooms;
            if (roomDataList == null) return false;

            return roomDataList.Any(roomData => roomData?.HasRooms ?? false);
        }

        /// <summary>
        /// Returns null when no mapping exists for the drawing.
        /// </summary>
        public int? GetAreaFileRevisionID(int drawingID)
        {
            if (DrawingIDToAreaFileRevisionIDsDictionary.ContainsKey(drawingID))
            {
                return DrawingIDToAreaFileRevisionIDsDictionary[drawingID];
            }
            return null;
        }

        /// <summary>
        /// Note that the returned building model might not have 
        /// all the drawings that the supplied list has.
        /// </summary>
        List<BuildingModelData> GetBuildingModelsForDrawingIDs(List<int> drawingIDs, BIMProxy.SlowProxyClient service)
        {
            // Sends IDs in batches of 500; for example, 1200 IDs make calls of 500, 500 and 200.
            // Responses with equal Model keys are merged, their drawing ID lists joined together.
            return drawingIDs.BatchMap(500, batchedIDs => service.BuildingModelGetForDrawings(batchedIDs))
                .GroupBy(response => response.Model)
                .Select(group => new BuildingModelData()
                {
                    DrawingIDs = group.SelectMany(response => response.DrawingIDs).ToList(),
                    Model = group.Key
                })
                .ToList();
        }

        /// <summary>
        /// Each dictionary is built in a local and assigned whole. Later writes win, so a drawing
        /// in Drawings overrides a hierarchy drawing with the same key. ToDictionary throws if two
        /// mappings share a DrawingID and yields null when DrawingFileMappings is null.
        /// </summary>
        void UpdateCacheDictionaries()
        {
            var drawingExternalIDBuildingBaseIDDictionary = new Dictionary<string, int>();

            foreach (var buildingData in Buildings ?? new List<BuildingData>())
            {
                foreach (var drawing in buildingData.GetBimDrawings())
                {
                    drawingExternalIDBuildingBaseIDDictionary[drawing.ExternalID] = buildingData.Building.BaseID;
                }
            }

            DrawingExternalIDBuildingBaseIDDictionary = drawingExternalIDBuildingBaseIDDictionary;

            var drawingIDDrawingDictionary = new Dictionary<int, BIMProxy.ViewDrawing>();
            var drawingExternalIDDrawingDictionary = new Dictionary<string, BIMProxy.ViewDrawing>();

            foreach (var buildingData in Buildings ?? new List<BuildingData>())
            {
                foreach (var drawing in buildingData.GetDrawings())
                {
                    drawingExternalIDDrawingDictionary[drawing.ExternalID] = drawing;
                    drawingIDDrawingDictionary[drawing.ID] = drawing;
                }
            }

            foreach (var drawing in Drawings ?? new List<BIMProxy.ViewDrawing>())
            {
                drawingExternalIDDrawingDictionary[drawing.ExternalID] = drawing;
                drawingIDDrawingDictionary[drawing.ID] = drawing;
            }

            DrawingExternalIDDrawingDictionary = drawingExternalIDDrawingDictionary;
            DrawingIDDrawingDictionary = drawingIDDrawingDictionary;

            DrawingIDToAreaFileRevisionIDsDictionary = DrawingFileMappings?.ToDictionary(m => m.DrawingID, m => m.AreaFileRevisionID);
        }

        /// <summary>
        /// Null Buildings means OnlyBuildings. With both kinds present the result is Both; that
        /// check runs before each item and again after the loop, so a mix found only at the last
        /// item is still caught. Construction types other than these two are ignored. When no
        /// building matches, including an empty list, no branch assigns and ConstructionType keeps
        /// its previous value.
        /// </summary>
        void UpdateConstructionType()
        {
            if (Buildings == null)
            {
                ConstructionType = ProjectConstructionType.OnlyBuildings;
                return;
            }

            bool hasBuilding = false, hasInfrastructure = false;

            foreach (BuildingData building in Buildings)
            {
                if (hasBuilding && hasInfrastructure)
                {
                    ConstructionType = ProjectConstructionType.Both;
                    return;
                }

                if (building.Building.ConstructionType == BIMProxy.BuildingConstructionTypeEnum.Building)
                {
                    hasBuilding = true;
                }
                else if (building.Building.ConstructionType == BIMProxy.BuildingConstructionTypeEnum.Infrastructure)
                {
                    hasInfrastructure = true;
                }
            }

            if (hasBuilding && hasInfrastructure)
            {
                ConstructionType = ProjectConstructionType.Both;
            }
            else if (hasBuilding)
            {
                ConstructionType = ProjectConstructionType.OnlyBuildings;
            }
            else if (hasInfrastructure)
            {
                ConstructionType = ProjectConstructionType.OnlyInfrastructure;
            }
        }

        void GetEPSGGrid(int siteID, BIMProxy.SlowProxyClient service, FieldServiceMobileClient fieldService)
        {
            // Skips the download when the server tag is blank or equals the saved one. Otherwise
            // it downloads the grid, creates the folder if needed, writes the file when bytes
            // arrived, saves the new tag and parses the grid.
            string cacheTag = LoadValue<string>(CacheTagKey);
            string newCacheTag = service.CacheTagGISMappingGet(siteID);

            if (string.IsNullOrWhiteSpace(newCacheTag) || newCacheTag == cacheTag)
            {
                return;
            }

            byte[] cmGrid = fieldService.GetEPSGGrid().Value;
            var (directory, filePath) = DrawingUtilities.GetLocalEPSGPath();

            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            if (cmGrid != null)
            {
                System.IO.File.WriteAllBytes(filePath, cmGrid);
            }

            SaveValue(CacheTagKey, newCacheTag);
            // If the download returned null, ReadEPSGGrid falls back to any earlier file on disk,
            // while the new tag is still saved.
            ReadEPSGGrid(cmGrid);
        }

        /// <summary>
        /// Prefers the passed bytes, then the saved file. With neither, EPSGGrid keeps its current
        /// value.
        /// </summary>
        void ReadEPSGGrid(byte[] bytes = null)
        {
            (_, string filePath) = DrawingUtilities.GetLocalEPSGPath();

            if (bytes == null && System.IO.File.Exists(filePath))
            {
                bytes = System.IO.File.ReadAllBytes(filePath);
            }

            if (bytes != null)
            {
                EPSGGrid = GisTransformHelper.ReadGridFile(bytes);
            }
        }
    }
}
