/*
 * Stores checklists from the field service in two SQLite tables: one keyed by numeric checklist ID
 * and one keyed by string planned ID. Each Load method fetches from the service, overwrites the
 * local rows with the same keys, and returns the results turned into Checklist objects through
 * Checklist.From. The Get methods and GetEntry read only the local tables and never call the
 * service. No state is held in memory, so every read goes to the database. Clear empties both
 * tables, while Delete removes only from the checklist-ID table.
 */
using Common.Caching;
using Common.Utilities;
using Field.Models.Checklist;
using Field.Service;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Field.Caching
{
    class ChecklistCache : FieldCacheBase
    {
        public ChecklistCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<ChecklistEntry>();
            CreateTableLocked<PlannedChecklistEntry>();
        }

        public override void Clear()
        {
            Database.Execute(db =>
            {
                db.Table<ChecklistEntry>().Delete(x => true);
                db.Table<PlannedChecklistEntry>().Delete(x => true);
            });
        }

        /// <summary>
        /// The error handler goes straight to the service call. On success each checklist is saved
        /// synchronously, one database call each, before the callback receives the converted list.
        /// </summary>
        public void LoadChecklists(List<int> checklistIDs, Action<List<Checklist>> callback, Action<Exception, XElement> error)
        {
            GetFieldService().BeginGetChecklists2(checklistIDs, error, r =>
            {
                foreach (var checklist in r.Value)
                {
                    SaveChecklist(checklist);
                }

                callback(r.Value.Select(Checklist.From).ToList());
            });
        }

        public async Task<Checklist> LoadChecklistAsync(int checklistID)
        {
            // A service exception propagates from here, and nothing is saved.
            var r = await GetFieldService().GetChecklist2Async(checklistID);
            var checklist = r.Value;

            await SaveChecklistAsync(checklist);
            return Checklist.From(checklist);
        }


        public async Task<List<Checklist>> LoadChecklistsAsync(List<int> checklistIDs)
        {
            var r = await GetFieldService().GetChecklists2Async(checklistIDs);
            var checklists = r.Value;
            foreach (var checklist in checklists)
            {
                // Each checklist is saved with its own synchronous database call inside this async
                // method, rather than in one batch.
                SaveChecklist(checklist);
            }

            return checklists.Select(Checklist.From).ToList();
        }

        public async Task<Checklist> LoadChecklistAsync(string plannedID)
        {
            // Returns the first converted checklist, or null when the service returns none.
            return (await LoadChecklistsAsync(plannedID.LYield())).FirstOrDefault();
        }

        public async Task<List<Checklist>> LoadChecklistsAsync(List<string> plannedIDs)
        {
            var r = await GetFieldService().GetPlannedChecklistsAsync(plannedIDs);
            var checklists = r.Value;
            // All planned checklists are saved in a single database callback.
            await Database.ExecuteAsync(db =>
            {
                SavePlannedChecklists(db, checklists);
            });
            return checklists.Select(Checklist.From).ToList();
        }

        public void SaveChecklist(APP_ViewChecklist checklist)
        {
            Database.Execute(db =>
            {
                SaveChecklist(db, checklist);
            });
        }

        public async Task SaveChecklistAsync(APP_ViewChecklist checklist)
        {
            await Database.ExecuteAsync(db =>
            {
                SaveChecklist(db, checklist);
            });
        }

        void SaveChecklist(ExtendedSQLiteConnection db, APP_ViewChecklist checklist)
        {
            // Deleting the rows with this ID before inserting makes the save act as an upsert, so
            // at most one row per checklist ID comes from this path.
            db.Table<ChecklistEntry>().Delete(x => x.ChecklistID == checklist.ID);
            // The extra columns are copied from the checklist at save time; only ChecklistID is
            // used for lookups in this class.
            db.Insert(new ChecklistEntry
            {
                Data = checklist,
                ChecklistID = checklist.ID,
                Closed = checklist.Closed,
                TypeID = checklist.TypeID,
                Modified = checklist.LogLast.DateTime,
                ManagedByCommentID = checklist.ManagedByCommentID
            });
        }

        void SavePlannedChecklists(ExtendedSQLiteConnection db, List<APP_PlannedChecklist> plannedChecklists)
        {
            // Rows for every incoming planned ID are removed before the insert. For example, input
            // with IDs "a" and "b" deletes any stored "a" and "b" rows, then inserts two new rows;
            // two inputs with the same ID would leave two rows.
            string[] plannedIDs = plannedChecklists.Select(x => x.PlannedItem.ID).ToArray();
            db.Table<PlannedChecklistEntry>().Delete(x => plannedIDs.Contains(x.PlannedID));

            var entries = plannedChecklists.Select(item => new PlannedChecklistEntry
            {
                Data = item,
                TypeID = item.Checklist2.TypeID,
                PlannedID = item.PlannedItem.ID
            });
            db.InsertAll(entries, true);
        }

        public Checklist GetChecklist(int id)
        {
            // When no row exists, GetEntry returns null, and null Data is passed to
            // Checklist.From.
            return Checklist.From(GetEntry(id)?.Data);
        }

        public Checklist GetChecklist(string plannedID)
        {
            // This is a synchronous lookup that takes the first row with a matching planned ID.
            return Checklist.From(Database.Execute(db => db.Table<PlannedChecklistEntry>().FirstOrDefault(x => x.PlannedID == plannedID))?.Data);
        }

        public async Task<Checklist> GetChecklistAsync(int id)
        {
            return Checklist.From(await Database.ExecuteAsync(db => db.Table<ChecklistEntry>().FirstOrDefault(x => x.ChecklistID == id)?.Data));
        }

        public async Task<Checklist> GetChecklistAsync(string plannedID)
        {
            return Checklist.From(await Database.ExecuteAsync(db => db.Table<PlannedChecklistEntry>().FirstOrDefault(x => x.PlannedID == plannedID)?.Data));
        }

        public void Delete(int id)
        {
            // Planned-checklist rows are not affected by this delete.
            Database.Execute(db => db.Table<ChecklistEntry>().Delete(x => x.ChecklistID == id));
        }

        public ChecklistEntry GetEntry(int id)
        {
            return Database.Execute(db => db.Table<ChecklistEntry>().FirstOrDefault(x => x.ChecklistID == id));
        }
    }

    /// <summary>
    /// A row in the checklist table, with ChecklistID as the key that every lookup and delete here
    /// uses. The empty constructor lets SQLite create rows when reading.
    /// </summary>
    class ChecklistEntry : CacheEntry<APP_ViewChecklist>
    {
        public int ChecklistID { get; set; }
        public int TypeID { get; set; }
        public bool Closed { get; set; }
        public DateTime Modified { get; set; }
        public int? ManagedByCommentID { get; set; }

        public ChecklistEntry() { }
    }

    /// <summary>
    /// A row in the planned-checklist table, keyed by PlannedID, with the type copied from the
    /// nested checklist.
    /// </summary>
    class PlannedChecklistEntry : CacheEntry<APP_PlannedChecklist>
    {
        public string PlannedID { get; set; }
        public int TypeID { get; set; }

        public PlannedChecklistEntry() { }
    }
}
