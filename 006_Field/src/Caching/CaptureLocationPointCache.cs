/*
 * Stores full capture location points in a SQLite table, one row per point ID, with no in-memory
 * copy. LoadCaptureLocationPointAsync fetches a point from the field service and writes it through
 * SaveCaptureLocationPoint. That save deletes any row with the same ID before inserting, so saving
 * again replaces the row rather than adding a second one. GetCaptureLocationPoint reads the stored
 * point back and gives null when there is no row.
 */
using Common.Caching;
using Common.Utilities;
using Field.Service;
using SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Caching
{
    public class CaptureLocationPointCache : FieldCacheBase
    {
        public CaptureLocationPointCache(int projectID, ExtendedSQLiteConnection database)
            : base(projectID, database)
        {
            CreateTableLocked<CaptureLocationPointEntry>();
        }

        public async Task<APP_CaptureLocationPoint> GetCaptureLocationPoint(int locationPointID)
        {
            return (await GetEntry(locationPointID))?.Data;
        }

        public async Task<APP_CaptureLocationPoint> LoadCaptureLocationPointAsync(int locationPointID)
        {
            // The fetched point is written before it is returned, so a later
            // GetCaptureLocationPoint for the same ID finds it without another service call.
            APP_CaptureLocationPoint clp = (await GetFieldService(15).GetCaptureLocationPointAsync(locationPointID)).Value;
            await SaveCaptureLocationPoint(clp);
            return clp;
        }

        public async Task SaveCaptureLocationPoint(APP_CaptureLocationPoint locationPoint)
        {
            await Database.ExecuteAsync(delegate (ExtendedSQLiteConnection db)
            {
                db.Table<CaptureLocationPointEntry>().Delete(x => x.LocationPointID == locationPoint.ID);
                db.Insert(new CaptureLocationPointEntry
                {
                    LocationPointID = locationPoint.ID,
                    Data = locationPoint
                });
            });
        }

        public override void Clear()
        {
            // Removes every row; this cache keeps no other state, so nothing else needs resetting.
            Database.Execute((db) => db.Table<CaptureLocationPointEntry>().Delete(x => true));
        }

        Task<CaptureLocationPointEntry> GetEntry(int id)
            => Database.ExecuteAsync((db) => db.Table<CaptureLocationPointEntry>().FirstOrDefault(x => x.LocationPointID == id));

        public async Task Delete(int id)
            => await Database.ExecuteAsync((db) => db.Table<CaptureLocationPointEntry>().Delete(x => x.LocationPointID == id));
    }

    /// <summary>
    /// LocationPointID holds the point's ID and is the only column that lookups and deletes filter
    /// on.
    /// </summary>
    internal class CaptureLocationPointEntry : CacheEntry<APP_CaptureLocationPoint>
    {
        public int LocationPointID { get; set; }
    }
}
