/*
 * Keeps full draft records in a local SQLite table keyed by draft ID, fetching a draft from the
 * field service on a cache miss and saving each fetched draft so later reads can be answered
 * locally. SaveDraft replaces any existing row with the same DraftID, and drafts can be removed by
 * ID, by a list of IDs or by GUID.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Field.Service;
using Common.Caching;
using Common.DependencyServices;

namespace Field.Caching
{
    public class DraftCache: FieldCacheBase
    {
        public DraftCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            // The table is created in the constructor so every later query and delete can assume
            // it exists.
            CreateTableLocked<DraftEntry>();
        }

        /// <summary>
        /// Returns the cached draft when one exists. With loadFromCache true, a miss returns null
        /// without any network call; otherwise a miss fetches the draft only when the device
        /// reports internet access, and still returns null offline.
        /// </summary>
        public async Task<APP_DraftData> GetDraftData(int draftID, bool loadFromCache = false)
        {
            var entry = await GetEntry(draftID);
            APP_DraftData draft = entry?.Data;

            if ( !loadFromCache && draft == null )
            {
                if ( DependencyServiceFactory.AppUtils.IsInternetAvailable() )
                {
                    draft = await LoadDraftDataAsync(draftID);
                }
            }

            return draft;
        }

        public async Task<APP_DraftData> LoadDraftDataAsync(int draftID)
        {
            var response = await GetFieldService().GetDraftAsync(draftID);
            APP_DraftData draft = response.Value;
            if ( draft != null )
            {
                // A fetched draft is stored so a later GetDraftData with loadFromCache true finds
                // it; a null Value is not stored and is returned as null.
                await SaveDraft(draft);
            }
            return draft;
        }

        public async Task<List<APP_DraftData>> LoadDraftsDataAsync(List<int> draftIDs)
        {
            var response = await GetFieldService().GetDraftsDataAsync(draftIDs);
            List<APP_DraftData> drafts  = response.Value;
            // All fetched drafts are saved concurrently; a null list skips saving and is returned
            // as null.
            await Task.WhenAll(drafts?.Select(SaveDraft) ?? Enumerable.Empty<Task>());
            return drafts;
        }

        public async Task SaveDraft(APP_DraftData draft)
        {
            await Database.ExecuteAsync(db =>
            {
                // Deleting before inserting makes a re-save replace the draft's row instead of
                // adding a second row with the same DraftID.
                db.Table<DraftEntry>().Delete(x => x.DraftID == draft.DraftID);
                db.Insert(new DraftEntry(draft));
            });
        }

        private Task<DraftEntry> GetEntry(int id)
        {
            return Database.ExecuteAsync(db => 
                db.Table<DraftEntry>().FirstOrDefault(x => x.DraftID == id)
            );
        }

        public async Task Delete(int id)
        {
            await Database.ExecuteAsync(db =>
                db.Table<DraftEntry>().Delete(x => x.DraftID == id)
            );
        }

        public async Task Delete(List<int> ids)
        {
            // Each ID is deleted concurrently through Delete(int); a null list completes without
            // deleting anything.
            await Task.WhenAll(ids?.Select(Delete) ?? Enumerable.Empty<Task>());
        }

        public async Task Delete(string guid)
        {
            await Database.ExecuteAsync(db =>
                db.Table<DraftEntry>().Delete(x => x.DraftGuid == guid)
            );
        }

        public override void Clear()
        {
            // Unlike the other operations this runs synchronously, and it removes every draft row
            // in the table.
            Database.Execute(db => db.Table<DraftEntry>().Delete(x => true));
        }
    }

    internal class DraftEntry : CacheEntry<APP_DraftData>
    {
        public int     DraftID   { get; set; }
        public string  DraftGuid { get; set; }
        public DateTime Modified { get; set; }

        public DraftEntry() { }

        /// <summary>
        /// Copies DraftID, DraftGuid and Modified into their own columns so rows can be found and
        /// deleted by them without reading Data.
        /// </summary>
        public DraftEntry( APP_DraftData draftData )
        {
            Data = draftData;
            DraftID = draftData.DraftID;
            DraftGuid = draftData.DraftGuid;
            Modified = draftData.Modified;
        }
    }
}
