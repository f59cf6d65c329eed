/*
 * Caches control plan registrations in two SQLite tables: one keyed by reflected checklist ID and
 * one keyed by planned ID. Each row wraps the full registration. The LoadAsync overloads fetch
 * from the field service, write the results into the matching table and return them. Get and
 * GetModifiedDate read only local rows. Saves replace rows by key: rows holding the incoming keys
 * are deleted before the new ones are inserted.
 */
using Common.Caching;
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
    internal class ControlPlanRegistrationCache : FieldCacheBase
    {
        #region Cache Entries
        /// <summary>
        /// Row keyed by the ID of the registration's PostData. Modified is copied from the
        /// registration so GetModifiedDate can read it straight from the row.
        /// </summary>
        class RegistrationEntry : CacheEntry<APP_ControlPlanRegistration>
        {
            public int ReflectedChecklistID { get; set; }

            public DateTime Modified { get; set; }

            public RegistrationEntry()
            {
            }
        }

        /// <summary>
        /// Row keyed by the ID of the registration's PlannedItem, used when a registration is
        /// looked up by planned ID rather than by checklist.
        /// </summary>
        class PlannedRegistrationEntry : CacheEntry<APP_ControlPlanRegistration>
        {
            public string PlannedID { get; set; }

            public PlannedRegistrationEntry()
            {
            }
        }
        #endregion

        public ControlPlanRegistrationCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            // Both tables are created at construction so every later query and save has a table to
            // run against.
            CreateTableLocked<RegistrationEntry>();
            CreateTableLocked<PlannedRegistrationEntry>();
        }

        public APP_ControlPlanRegistration Get(int reflectedChecklistID)
        {
            // Reads only the local table. Null means no row has been saved for this checklist ID.
            return Database.Execute(db => db.Table<RegistrationEntry>().FirstOrDefault(x => x.ReflectedChecklistID == reflectedChecklistID)?.Data);
        }

        public APP_ControlPlanRegistration Get(string plannedID)
        {
            return Database.Execute(db => db.Table<PlannedRegistrationEntry>().FirstOrDefault(x => x.PlannedID == plannedID)?.Data);
        }

        public async Task<APP_ControlPlanRegistration> LoadAsync(int reflectedChecklistID)
        {
            // The single ID goes through LYield to the list overload, so one request path serves
            // both. An empty response list gives null.
            var result = await LoadAsync(reflectedChecklistID.LYield());

            return result.FirstOrDefault();
        }

        public async Task<List<APP_ControlPlanRegistration>> LoadAsync(List<int> reflectedChecklistIDs)
        {
            var r = await GetFieldService().GetControlPlanRegistrationsAsync(reflectedChecklistIDs);
            var result = r.Value;
            SaveRegistrations(result);

            return result;
        }

        public async Task<APP_ControlPlanRegistration> LoadAsync(string plannedID)
        {
            var result = await LoadAsync(plannedID.LYield());

            return result.FirstOrDefault();
        }

        public async Task<List<APP_ControlPlanRegistration>> LoadAsync(List<string> plannedIDs)
        {
            var r = await GetFieldService().GetPlannedControlPlanRegistrationsAsync(plannedIDs);
            var result = r.Value;
            SavePlannedRegistrations(result);

            return result;
        }

        public async Task SaveRegistrations(List<APP_ControlPlanRegistration> registrations)
        {
            await Database.ExecuteAsync(db =>
            {
                var entries = registrations.Select(x => new RegistrationEntry { Data = x, ReflectedChecklistID = x.PostData.ID, Modified = x.Modified }).ToList();
                var entryIDs = entries.Select(x => x.ReflectedChecklistID).ToArray();
                // Deleting rows with the incoming IDs first makes the save a replace. For IDs 5
                // and 9, cached rows for 5 and 9 are removed and the new ones take their place,
                // while rows for other IDs stay. An empty list deletes and inserts nothing.
                db.Table<RegistrationEntry>().Delete(x => entryIDs.Contains(x.ReflectedChecklistID));
                // The second argument runs all the inserts in one transaction.
                db.InsertAll(entries, true);
            });
        }

        public async Task SavePlannedRegistrations(List<APP_ControlPlanRegistration> registrations)
        {
            await Database.ExecuteAsync(db =>
            {
                var entries = registrations.Select(x => new PlannedRegistrationEntry { Data = x, PlannedID = x.PlannedItem.ID }).ToList();
                var entryIDs = entries.Select(x => x.PlannedID).ToArray();
                // Same replace-by-key as SaveRegistrations, keyed by the planned item's ID string.
                db.Table<PlannedRegistrationEntry>().Delete(x => entryIDs.Contains(x.PlannedID));
                db.InsertAll(entries, true);
            });
        }

        public void Delete(int id)
        {
            // Removes only the checklist-keyed row. Rows in the planned-ID table are left as they
            // are.
            Database.Execute(db => db.Table<RegistrationEntry>().Delete(x => x.ReflectedChecklistID == id));
        }

        public DateTime? GetModifiedDate(int id)
        {
            // Null when no row exists for the ID, so callers can tell an uncached registration
            // from one with a date.
            return Database.Execute(db => db.Table<RegistrationEntry>().FirstOrDefault(x => x.ReflectedChecklistID == id)?.Modified);
        }

        public override void Clear()
        {
            Database.Execute(db =>
            {
                // Unlike Delete, Clear empties both tables.
                db.Table<RegistrationEntry>().Delete(x => true);
                db.Table<PlannedRegistrationEntry>().Delete(x => true);
            });
        }
    }
}
