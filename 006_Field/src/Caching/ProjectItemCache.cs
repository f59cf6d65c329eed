/*
 * Keeps the project item for the user's current project and sold unit, both in memory and as
 * SQLite rows keyed by the project ID and sold unit ID pair. CurrentProject checks UserData on
 * each read and reloads from the database when the IDs no longer match the held item. The remote
 * load fetches the project from the field service, applies its language data, replaces the stored
 * row and updates static hardware and camera lists. It then moves offline files from the
 * previously stored project in the background.
 */
using Common.Caching;
using Common.Models;
using Common.Utilities;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.Services;
using Field.Utilities;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Field.Caching
{

    public class ProjectItemCache : FieldAsyncProgramCacheBase

    {
        /// <summary>
        /// Last item returned by CurrentProject or set by the load hooks; compared against UserData
        /// on every read of CurrentProject.
        /// </summary>
        private ProjectItem _CurrentProject;

        public ProjectItem CurrentProject
        {
            get
            {
                // With no project ID and no login, the held item is dropped and null is returned
                // without querying the database.
                if (UserData.ProjectID == 0 && !UserData.IsLoggedIn)
                {
                    _CurrentProject = null;
                }
                else if (_CurrentProject == null || _CurrentProject.ID != UserData.ProjectID ||
                    _CurrentProject.SoldUnitID != UserData.SoldUnitID)
                {
                    // Reloads from the database, not the service, when the held item is missing or
                    // its ID or sold unit differs. For example, a held item with ID 5 and sold
                    // unit 2 against UserData 5 and 0 is reloaded. The result is null when no row
                    // matches.
                    _CurrentProject = GetProjectItem(UserData.ProjectID, UserData.SoldUnitID);
                }
                return _CurrentProject;
            }
        }

        public string ProjectNameWithEndPoint
        {
            get
            {
                // Example: Name "Site A" with EndPoint "test" gives "Site A (test)". An empty
                // EndPoint gives just the name, and a null project concatenates as an empty name.
                return CurrentProject?.Name + (String.IsNullOrEmpty(UserData.EndPoint) ? "" : " (" + UserData.EndPoint + ")");
            }
        }

        public ProjectItemCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<ProjectItemEntry>();
        }

        protected async override Task LoadRemoteData()
        {
            // The cache is read for the previous project before LoadProjectItemAsync saves the new
            // item under the same keys.
            var previousProject = GetProjectItem(UserData.ProjectID, UserData.SoldUnitID);

            _CurrentProject = await LoadProjectItemAsync(UserData.ProjectID, UserData.SoldUnitID);

            // The migration runs on a thread-pool task that is not awaited, so LoadRemoteData
            // returns as soon as the new item is loaded and stored.
            Task.Run(() =>
            {
                FileStoreUtilities.MigrateOfflineFiles(previousProject, _CurrentProject);
            });
        }

        protected override Task SaveToCache()
        {
            // Goes through SaveAsync, so the static hardware lists are refreshed as well.
            return SaveAsync(_CurrentProject);
        }

        protected override Task<bool> LoadFromCache()
        {
            return Database.ExecuteAsync(db =>
            {
                var entry = GetProjectItemEntry(db, UserData.ProjectID, UserData.SoldUnitID);
                _CurrentProject = entry?.Data;
                return _CurrentProject != null;
            });
        }

        public async Task<ProjectItem> LoadProjectItemAsync(int projectID, int soldUnitID)
        {
            // Fetches the project for the given IDs with the user's Auth. The response's language
            // data is applied on a background task, which is awaited before the project is stored.
            var response = await WS.GetFieldService(UserData.Auth, projectID, soldUnitID, null).GetProject3Async();
            await Task.Run(() => FieldLanguageUtilities.UpdateUserLanguageData(response));
            
            await SaveAsync(response.Project);

            return response.Project;
        }

        public async Task SaveAsync(ProjectItem item)
        {
            // Publishes the item's hardware and camera lists to static utility properties before
            // storing, so these settings follow whichever item was saved last. The item must not
            // be null.
            DC2Utilities.UnsupportedHardwareList = item.UnsupportedDC2HardwareList;
            VulkanUtilities.SupportedVulkanHardwareList = item.SupportedVulkanHardwareList;
            CaptureUtilities.UnsupportedAutoCameraConnectionManufacturerList = item.UnsupportedAutoCameraConnectionManufacturerList;

            await Database.ExecuteAsync(db =>
            {
                var entry = GetProjectItemEntry(db, item.ID, item.SoldUnitID);

                // Deleting any existing row for the pair before inserting keeps one row per pair,
                // so FirstOrDefault lookups return the last saved item.
                if (entry != null)
                {
                    db.Delete(entry);
                }

                db.Insert(new ProjectItemEntry()
                {
                    ProjectID = item.ID,
                    Data = item,
                    SoldUnitID = item.SoldUnitID
                });
            });
        }

        public async Task DeleteAsync(int projectID, int soldUnitID)
        {
            // Removes only the row matching both IDs; other sold units of the same project stay
            // stored.
            await Database.ExecuteAsync(db => db.Table<ProjectItemEntry>().Delete(x => x.ProjectID == projectID && x.SoldUnitID == soldUnitID));
        }

        private ProjectItem GetProjectItem(int projectID, int soldUnitID)
        {
            return Database.Execute(db => GetProjectItemEntry(db, projectID, soldUnitID)?.Data);
        }

        private ProjectItemEntry GetProjectItemEntry(ExtendedSQLiteConnection db, int projectID, int soldUnitID)
        {
            return db.Table<ProjectItemEntry>()
                .FirstOrDefault(x => x.ProjectID == projectID && x.SoldUnitID == soldUnitID);
        }

        /// <summary>
        /// Gets the projectitem with the specified projectID and soldUnitID from cache.
        /// If none is found null is returned and the out parameter will be null.
        /// </summary>
        /// <returns>true if a projectItem was found in the cache, else false</returns>
        public bool TryGetProjectItem(int projectID, int? soldUnitID, out ProjectItem projectItem)
        {
            projectItem = null;
            try
            {
                // A null sold unit ID is looked up as 0.
                projectItem = GetProjectItem(projectID, soldUnitID.GetValueOrDefault());
                return projectItem != null;
            }
            catch (RalsaRo.Xml.Serializer.ArgumentMissingException e)
            {
                // This happens if the projects in the cache has earlier been serialized without
                // a required field so the deserialization fails because of the missing data
                // We fix the error by clearing the cache for projects
                Database.Execute(db => db.DeleteAll<ProjectItemEntry>());
                CrashReporting.ReportError(e);
            }
            return false;
        }

        public void UpdateProjectServiceBaseUrl(int projectID, int soldUnitID, string serviceBaseUrl)
        {

            Database.Execute(db =>
            {
                var cacheEntry = GetProjectItemEntry(db, projectID, soldUnitID);

                // When no row exists, nothing is inserted.
                if (cacheEntry == null)
                {
                    return;
                }

                // Only the stored item's ServiceBaseUrl changes, and the entry is then written
                // back with db.Update.
                cacheEntry.Data.ServiceBaseUrl = serviceBaseUrl;

                db.Update(cacheEntry);

            });
        }


        
    }
}
