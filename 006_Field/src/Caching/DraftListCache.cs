/*
 * Holds the project's draft list both in memory and in a local SQLite table, filling it from the
 * field service or from the table through the async cache base's load and save overrides. The lock
 * guards only reading and replacing the list reference. Edits change the table and the in-memory
 * list together, and deletions also remove the full draft from the project's DraftCache.
 * DeleteDraftIfOutdated compares the list entry's Modified time with the locally saved full draft
 * to decide whether that local copy is stale.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Caching;
using Field.Service;
using Field.Utilities;

namespace Field.Caching
{
    public class DraftListCache : FieldAsyncProgramCacheBase
    {
        public List<APP_Draft> Drafts
        {
            get
            {
                lock ( draftLock )
                {
                    return _Drafts;
                }
            }
            private set
            {
                lock ( draftLock )
                {
                    _Drafts = value;
                }
            }
        }
        
        private readonly object draftLock = new object();
        private List<APP_Draft> _Drafts = null;
        
        public DraftListCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<DraftItemEntry>();
        }

        protected override async Task LoadRemoteData()
        {
            var response = await GetFieldService().GetDrafts2Async();
            Drafts = response.Value;
        }

        protected override Task<bool> LoadFromCache()
        {
            return Database.ExecuteAsync(db =>
            {
                Drafts = db.Table<DraftItemEntry>().Select(x=>x.Data).ToList();
                // An empty table counts as a cache miss: the result is true only when at least one
                // item was read.
                return Drafts?.Any() ?? false;
            });
        }

        protected override Task SaveToCache()
        {
            return Database.ExecuteAsync(db =>
            {
                // The whole table is rewritten from the current in-memory list, so rows for drafts
                // no longer in the list are removed.
                db.DeleteAll<DraftItemEntry>();
                db.InsertAll(Drafts.Select(x=>new DraftItemEntry(x)), true);
            });
        }

        public override void Reset()
        {
            base.Reset();
            // Only the in-memory list is dropped here; this override leaves the table rows in
            // place.
            Drafts = null;
        }

        private async Task<DraftItemEntry> GetEntry(int id)
        {
            return await Database.ExecuteAsync(db => 
                db.Table<DraftItemEntry>().FirstOrDefault(x => x.DraftID == id)
            );
        }

        public async Task<bool> DeleteDraftIfOutdated(int draftID)
        { 
            var draft = await GetEntry(draftID);
            var draftCache = ProjectCache.Instance.Draft;
            var localDraft = await draftCache.GetDraftData(draftID, true);

            // Compares the locally saved draft's Modified with the list entry's Modified; either
            // side can be null when the draft is missing from that cache.
            bool isOutdated = RegistrationUtilities.IsOutdated(localDraft?.Modified, draft?.Data.Modified);

            if ( isOutdated )
            {
                await draftCache.Delete(draftID);
            }

            // True when the local copy was removed as outdated or was never saved, so in both
            // cases no usable local full draft remains.
            return isOutdated || localDraft == null;
        }

        public async Task DeleteDraft(int draftID)
        {
            await Database.ExecuteAsync(db =>
            {
                db.Table<DraftItemEntry>().Delete(entry => entry.DraftID == draftID);
                // The in-memory list is changed inside the same database callback as the row; a
                // list that has not been loaded yet (null) is skipped.
                Drafts?.RemoveAll(draft => draft.DraftID == draftID);
            });

            // Also removes the full draft record so DraftCache no longer returns data for a draft
            // that has left the list.
            await ProjectCache.Instance.Draft.Delete(draftID);            
        }

        public async Task DeleteDraft(string draftGuid)
        {
            await Database.ExecuteAsync(db =>
            {
                db.Table<DraftItemEntry>().Delete(entry => entry.DraftGuid == draftGuid);
                // Same as the ID overload, but matching on GUID in the table, the list and
                // DraftCache.
                Drafts?.RemoveAll(draft => draft.DraftGuid == draftGuid);
            });

            await ProjectCache.Instance.Draft.Delete(draftGuid);
        }

        public async Task UpdateDraft( APP_Draft draft )
        {
            await Database.ExecuteAsync(db =>
            {
                // Works as an upsert by GUID: the old row and list item are removed before the new
                // ones are added, so an updated draft moves to the end of the in-memory list.
                db.Table<DraftItemEntry>().Delete(x => x.DraftGuid == draft.DraftGuid);
                db.Insert(new DraftItemEntry(draft));
                Drafts?.RemoveAll(x => x.DraftGuid == draft.DraftGuid);
                Drafts?.Add(draft);
            });
        }

        public override void Clear()
        {
            Database.Execute(db => db.Table<DraftItemEntry>().Delete(x => true));
            // Reset runs after the table is emptied so that memory and storage both end up empty.
            Reset();
        }
    }

    
    internal class DraftItemEntry : CacheEntry<APP_Draft>
    {
        /// <summary>
        /// Copies of the draft's ID, GUID and Modified time, stored as columns so rows can be
        /// filtered and deleted without reading Data.
        /// </summary>
        public int DraftID { get; set; }
        public string DraftGuid { get; set; }
        public DateTime Modified { get; set; }

        public DraftItemEntry()
        {
        }

        public DraftItemEntry(APP_Draft draft)
        {
            Data = draft;
            DraftID = draft.DraftID;
            DraftGuid = draft.DraftGuid;
            Modified = draft.Modified;
        }
    }
}
