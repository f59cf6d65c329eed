/*
 * Caches the project's custom map types and GIS layer items, fetched from the field service, in
 * two SQLite tables. LoadRemoteData fills both in-memory lists and SaveToCache replaces both
 * tables from them. LoadFromCache restores only the map types; GIS layers are read from their
 * table on demand by GetGisLayers.
 */
using Common.Caching;
using RalsaRo.Logging;
using Field.Service;
using Field.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Caching
{
    public class MapCache : FieldAsyncProgramCacheBase
    {
        List<APP_CustomMapType> CustomMapTypes { get; set; }

        List<APP_GisCompactItem> GisCompactItems { get; set; }

        public MapCache(int projectID, ExtendedSQLiteConnection database)
            : base(projectID, database)
        {
            CreateTableLocked<MapEntry>();
            CreateTableLocked<GisCompactEntry>();
        }

        public override void Clear()
        {
            Database.Execute(db => {
                db.Table<MapEntry>().Delete(x => true);
                db.Table<GisCompactEntry>().Delete(x => true);
            });
        }

        protected override async Task LoadRemoteData()
        {
            ResponseListAPP_CustomMapType response = await GetFieldService().GetCustomMapTypesAsync();
            // The two requests run one after the other; if the first throws, GisCompactItems is
            // not fetched.
            CustomMapTypes = response.Value;

            var layersresponse = await GetFieldService().GetGISCompactItemsAsync();
            GisCompactItems = layersresponse.Value;
        }

        protected override async Task SaveToCache()
        {
            // Each table is emptied before inserting, so rows from an earlier load never mix with
            // new ones. This needs LoadRemoteData to have set both lists first.
            await Database.ExecuteAsync(db => {
                db.DeleteAll<MapEntry>();
                db.InsertAll(CustomMapTypes.Select(entry => new MapEntry()
                {
					Data = entry
                }), true);

                db.DeleteAll<GisCompactEntry>();
                db.InsertAll(GisCompactItems.Select(entry => new GisCompactEntry()
                {
                    Data = entry
                }), true);
            });
        }

        protected override async Task<bool> LoadFromCache()
        {
            return await Database.ExecuteAsync(db => {
                CustomMapTypes = db.Table<MapEntry>().Select(x => x.Data).ToList();
                // Success depends only on map types: an empty map-type table makes the load report
                // false even if GIS rows exist.
                return CustomMapTypes.Any();
            });
        }

        public async Task<IEnumerable<APP_GisCompactItem>> GetGisLayers()
        {
            // The rows are read into a list inside this call, not when the caller enumerates.
            return await Database.ExecuteAsync(db => {
                return db.Table<GisCompactEntry>().Select(x => x.Data).ToList();
            });
        }

        /// <summary>
        /// Reads the table on each call rather than returning the in-memory list.
        /// </summary>
        public IEnumerable<APP_CustomMapType> GetCustomMapTypes() 
        {
            return Database.Execute(db => {
                return db.Table<MapEntry>().Select(x => x.Data).ToList();
            });
        }
    }

    class MapEntry : CacheEntry<APP_CustomMapType>
    {
    }
    class GisCompactEntry : CacheEntry<APP_GisCompactItem>
    {
    }
}
