/*
 * Holds the user and project SQLite databases as singletons and hands out cache objects bound to
 * their connections. SetUser and SetProject dispose the previous instance and build a new one. The
 * constructor names the database file from the endpoint, email and IDs, points the web service at
 * the project, and creates long-lived caches that share one connection. The Get methods mostly
 * build a fresh cache on each call, sharing only that connection. UpdateCaches refreshes a subset
 * of the long-lived caches when online; when offline it only pokes them, and only if asked to.
 */
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Common.Services;
using Common.Utilities;
using Field.Models;
using Field.ModuleFileStore;
using Field.ModuleFileStore.Caching;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Microsoft.AppCenter;
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Field.Caching
{
    /// <summary>
    /// One instance per selected project (or sold unit); SetProject replaces it, and the fields
    /// below live only as long as that instance.
    /// </summary>
    internal class ProjectCache : CacheDatabase
    {
        /// <summary>
        /// Null until SetProject has been called once.
        /// </summary>
        public static ProjectCache Instance { get; private set; }

        /// <summary>
        /// Created once in the constructor and shared by all callers for the life of this instance,
        /// all on the same connection.
        /// </summary>
        public ChecklistFolderCache ChecklistFolder;
        public TaskFolderCache TaskFolder;
        public ProjectConfigurationCache ProjectConfiguration;
        public TaskConfigurationCache TaskConfiguration;
        public ChecklistConfigurationCache ChecklistConfiguration;
        public ControlPlanConfigurationCache ControlPlanConfiguration;
        public BimCache Bim;
        public LatestTasksCache LatestTasks;
        public DraftListCache DraftList;
        public DraftCache Draft;
        public FolderCache FileStoreFolder;
        public FolderCache FileStorePublishedFolder;
        public FolderCache FileStoreSharedFolder;
        public DistributionListCache FileStoreDistributionLists;
        public VersionSetCache FileStoreVersionSets;
        public ProjectSettings Settings;

        private string Email { get; }
        public int ProjectID { get; }
        /// <summary>
        /// Always set from a non-null int by the constructor, so it has a value whenever an
        /// instance exists.
        /// </summary>
        public int? SoldUnitID { get; }
        private string EndPoint { get; }

        /// <summary>
        /// Requires UserCache.Instance to be set first, because the user's project item cache is
        /// refreshed alongside the project caches.
        /// </summary>
        public void UpdateCaches(bool loadFromCache = false, bool updateAllData = false)
        {
            var usercache = UserCache.Instance.ProjectItemCache;

            // Offline, no Update is attempted at all; with loadFromCache false the method does
            // nothing.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                if (loadFromCache)
                {
                    ProjectConfiguration.Poke(false, false);
                    TaskConfiguration.Poke(false, false);
                    ChecklistConfiguration.Poke(false, false);
                    ControlPlanConfiguration.Poke(false, false);
                    TaskFolder.Poke(false, false);
                    ChecklistFolder.Poke(false, false);
                    Bim.Poke(false, false);
                    usercache.Poke(false, false);
                }
                return;
            }

            // Each cache is updated only when updateAllData is set or it has never been updated,
            // so with updateAllData false a cache whose LastUpdated already has a value is
            // skipped. LatestTasks, the draft caches and the file store caches are not refreshed
            // here.
            if (updateAllData || !ProjectConfiguration.LastUpdated.HasValue)
                ProjectConfiguration.Update(loadFromCache, true, true);
            if (updateAllData || !TaskConfiguration.LastUpdated.HasValue)
                TaskConfiguration.Update(loadFromCache, true, true);
            if (updateAllData || !ChecklistConfiguration.LastUpdated.HasValue)
                ChecklistConfiguration.Update(loadFromCache, true, true);
            if (updateAllData || !ControlPlanConfiguration.LastUpdated.HasValue)
                ControlPlanConfiguration.Update(loadFromCache, true, true);

            if (updateAllData || !TaskFolder.LastUpdated.HasValue)
                TaskFolder.Update(loadFromCache, true, true);
            if (updateAllData || !ChecklistFolder.LastUpdated.HasValue)
                ChecklistFolder.Update(loadFromCache, true, true);


            // Bim.Update is called with two arguments, unlike the other caches.
            if (updateAllData || !Bim.LastUpdated.HasValue)
                Bim.Update(loadFromCache, true);
            if (updateAllData || !usercache.LastUpdated.HasValue)
                usercache.Update(loadFromCache, true, true);
        }

        private ProjectCache(string email, int projectID, int soldUnitID, int siteRightsID, string endPoint, string serviceBaseUrl)
        {
            Email = email;
            ProjectID = projectID;
            EndPoint = endPoint;
            SoldUnitID = soldUnitID;

            // Example: project 12 with soldUnitID 5 gives "<sanitized>_12_5_Apartment", and with
            // soldUnitID 0 gives "<sanitized>_12_Project"; any value of 0 or less selects the
            // project file.
            string dbPath = UrlUtilities.Sanitize(EndPoint, Email) + "_" + ProjectID.ToString() + "_";
            if (soldUnitID > 0)
            {
                dbPath += SoldUnitID.ToString() + "_";
                dbPath += "Apartment";
            }
            else
            {
                dbPath += "Project";
            }

            // The platform's ISQLite implementation supplies the connection, which every cache
            // built below shares.
            database = DependencyService.Get<ISQLite>().GetConnection(dbPath);

            // Runs before any cache below is constructed.
            WS.SetProject(projectID, soldUnitID, siteRightsID, serviceBaseUrl);

            ChecklistFolder = new ChecklistFolderCache(projectID, database);
            TaskFolder = new TaskFolderCache(projectID, database);
            ProjectConfiguration = new ProjectConfigurationCache(projectID, database);
            TaskConfiguration = new TaskConfigurationCache(projectID, database);
            ChecklistConfiguration = new ChecklistConfigurationCache(projectID, database);
            ControlPlanConfiguration = new ControlPlanConfigurationCache(projectID, database);
            Bim = new BimCache(projectID, database);
            LatestTasks = new LatestTasksCache(projectID, database);
            DraftList = new DraftListCache(projectID, database);
            Draft = new DraftCache(projectID, database);
            FileStoreFolder = new FolderCache(projectID, database, APP_FileStoreFolderTypeEnum.Files);
            FileStorePublishedFolder = new FolderCache(projectID, database, APP_FileStoreFolderTypeEnum.PublishedFiles);
            FileStoreSharedFolder = new FolderCache(projectID, database, APP_FileStoreFolderTypeEnum.SharedFiles);
            FileStoreDistributionLists = new DistributionListCache(projectID, database);
            FileStoreVersionSets = new VersionSetCache(projectID, database);
            // Settings are keyed by the project ID, not stored in this database; they are loaded
            // before the clear check runs, so the check works on the stored values.
            Settings = new ProjectSettings(ProjectID);
            Settings.Load();
            Settings.ClearProjectSettingsIfNeededDueToBoxStages();
        }

        /// <summary>
        /// A new TaskCache on each call; a null taskID becomes 0. The projectID argument is used as
        /// given, not taken from ProjectID.
        /// </summary>
        public TaskCache GetTaskCache(int projectID, int? taskID = null) => new TaskCache(projectID, database) { TaskID = taskID ?? 0 };
        public ChecklistCache GetChecklistCache(int projectID) => new ChecklistCache(projectID, database);
        public ControlPlanRegistrationCache GetControlPlanRegistrationCache(int projectID) => new ControlPlanRegistrationCache(projectID, database);

        public TaskListCache GetTaskListCache(
            int projectID,
            List<FolderFilterKindEnum> filters = null
        ) => new TaskListCache(projectID, database, filters);

        public TaskListCache GetTaskListCache(int projectID, int viewID)
            => new TaskListCache(projectID, database, viewID);

        /// <summary>
        /// Forwards filter.Filters, so filter must not be null.
        /// </summary>
        public TaskListCache GetTaskListCache(int projectID, TaskFilter filter) => GetTaskListCache(projectID, filter.Filters);
        public TaskListCache GetRoomTaskListCache(int projectID, int baseBuildingID, string roomExternalID)
            => TaskListCache.CreateForRoom(projectID, database, baseBuildingID, roomExternalID);
        public TaskListCache GetZoneTaskListCache(int projectID, string zoneName)
            => TaskListCache.CreateForZone(projectID, database, zoneName);
        public TaskListCache GetElement3DTaskListCache(int projectID, int baseBuildingID, string elementUniqueID)
            => TaskListCache.CreateForElement3D(projectID, database, baseBuildingID, elementUniqueID);

        public ChecklistListCache GetChecklistListCache(int projectID, ChecklistTypeIdentifier identifier)
            => new ChecklistListCache(projectID, database, identifier.LYield());
        public ChecklistListCache GetChecklistListCache(int projectID, List<ChecklistTypeIdentifier> identifiers = null)
            => new ChecklistListCache(projectID, database, identifiers);
        public ChecklistListCache GetRoomChecklistListCache(int projectID, int baseBuildingID, string roomExternalID, bool includeControlPlans = false)
            => ChecklistListCache.CreateForRoom(projectID, database, baseBuildingID, roomExternalID, includeControlPlans);
        public ChecklistListCache GetZoneChecklistListCache(int projectID, string zoneName, bool includeControlPlans = false)
            => ChecklistListCache.CreateForZone(projectID, database, zoneName, includeControlPlans);
        public ChecklistListCache GetElement3DChecklistListCache(int projectID, int baseBuildingID, string elementUniqueID, bool includeControlPlans = false)
            => ChecklistListCache.CreateForElement3D(projectID, database, baseBuildingID, elementUniqueID, includeControlPlans);
        public ChecklistListCache GetCustomFilterChecklistListCache(int projectID, int viewID)
            => ChecklistListCache.CreateForCustomFilter(projectID, database, viewID);
        public ControlPlanRegistrationListCache GetControlPlanRegistrationListCache(int projectID, List<int> controlPlanItemIDs = null)
            => new ControlPlanRegistrationListCache(projectID, database, controlPlanItemIDs);
        public ControlPlanRegistrationListCache GetZoneControlPlanRegistrationListCache(int projectID, string zoneName)
            => ControlPlanRegistrationListCache.CreateForZone(projectID, database, zoneName);
        public ControlPlanRegistrationListCache GetRoomControlPlanRegistrationListCache(int projectID, string roomExternalID)
            => ControlPlanRegistrationListCache.CreateForRoom(projectID, database, roomExternalID);
        public ControlPlanRegistrationListCache GetElementControlPlanRegistrationListCache(int projectID, string elementUniqueID)
            => ControlPlanRegistrationListCache.CreateForElement3D(projectID, database, elementUniqueID);

        public DrawingLinksCache GetDrawingLinksCache(int projectID, BimSelection selection = null)
            => new DrawingLinksCache(projectID, database)
            {
                Selection = selection
            };

        public DrawingMarkupsCache GetDrawingMarkupCache(int projectID, BimSelection selection)
            => new DrawingMarkupsCache(projectID, selection, database);

        public CaptureListCache GetCaptureListCache(int projectID)
            => new CaptureListCache(projectID, database);

        public CaptureSiteWalkListCache GetCaptureSiteWalkListCache(int projectID)
            => new CaptureSiteWalkListCache(projectID, database);

        public CaptureLocationPointCache GetCaptureLocationPointCache(int projectID)
            => new CaptureLocationPointCache(projectID, database);

        public SiteWalkPointCache GetSiteWalkPointCache(int projectID)
            => new SiteWalkPointCache(projectID, database);

        public ControlPlanItemExtentsCache GetControlPlanItemExtentsCache(int projectID)
            => new ControlPlanItemExtentsCache(projectID, database);

        public MapCache GetMapCache(int projectID)
            => new MapCache(projectID, database);

        /// <summary>
        /// Announcement and inbox cards are always included; the activities card is added only when
        /// the current project exists and has PlanningEnabled set to true. Daily log and latest
        /// files are not part of this list.
        /// </summary>
        public List<FieldAsyncProgramCacheBase> GetDashboardCaches(int projectID)
        {
            var project = UserCache.Instance.ProjectItemCache.CurrentProject;
            var cacheList = new List<FieldAsyncProgramCacheBase>()
            {
                GetDashboardAnnouncementCardCache(projectID),
                GetDashboardInboxCardCache(projectID),
            };

            if (project?.PlanningEnabled == true)
            {
                cacheList.Add(GetDashboardActivitiesCardCache(projectID));
            }

            return cacheList;
        }

        /// <summary>
        /// Covers all five card types, including the two that GetDashboardCaches never returns;
        /// each Clear runs on a newly built instance bound to the shared connection.
        /// </summary>
        public void ClearDashboardCache(int projectID)
        {
            GetDashboardAnnouncementCardCache(projectID).Clear();
            GetDashboardInboxCardCache(projectID).Clear();
            GetDashboardActivitiesCardCache(projectID).Clear();
            GetDashboardDailyLogCardCache(projectID).Clear();
            // The box-only flag is worked out at call time from FieldUtilities.
            GetDashboardLatestFilesCardCache(projectID, FieldUtilities.CheckIfBoxOnlyProject()).Clear();
        }

        public DashboardActivitiesCardCache GetDashboardActivitiesCardCache(int projectID)
            => new DashboardActivitiesCardCache(projectID, database);

        public DashboardAnnouncementCardCache GetDashboardAnnouncementCardCache(int projectID)
            => new DashboardAnnouncementCardCache(projectID, database);

        public DashboardInboxCardCache GetDashboardInboxCardCache(int projectID)
            => new DashboardInboxCardCache(projectID, database);

        public DashboardDailyLogCardCache GetDashboardDailyLogCardCache(int projectID)
            => new DashboardDailyLogCardCache(projectID, database);

        public DashboardLatestFilesCache GetDashboardLatestFilesCardCache(int projectID, bool isBoxOnlyProject)
            => new DashboardLatestFilesCache(projectID, isBoxOnlyProject, database);

        //FileStore
        public FileCache GetFileStoreFileCache(int projectID)
            => new FileCache(projectID, database);

        public FileCache GetFileStoreFileCache(int projectID, APP_FileStoreFolder folder)
            => new FileCache(projectID, database, folder);

        public FileCache GetFileStoreFileCache(int projectID, APP_DistributionList list)
            => new FileCache(projectID, database, list);

        public FileCache GetFileStoreFileCache(int projectID, APP_VersionSet versionSet)
            => new FileCache(projectID, database, versionSet);

        public FileCache GetFileStoreFileCache(int projectID, APP_FileStoreCustomFilter filter, APP_FileStoreFolderTypeEnum type)
            => new FileCache(projectID, database, filter, type);

        /// <summary>
        /// Returns one of the three shared folder caches built in the constructor rather than a new
        /// one; any other type value throws ArgumentOutOfRangeException.
        /// </summary>
        public FolderCache GetFileStoreFolderCache(APP_FileStoreFolderTypeEnum type)
        {
            switch (type)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                    return FileStoreFolder;

                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                    return FileStorePublishedFolder;

                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    return FileStoreSharedFolder;

                default:
                    throw new ArgumentOutOfRangeException("Unknown type: " + type.ToString());
            }
        }

        /// <summary>
        /// The previous instance's connection is closed and disposed before the new project's
        /// database is opened.
        /// </summary>
        public static void SetProject(string email, int projectID, int soldUnitID, int siteRightsID, string endpoint, string serviceBaseUrl)
        {
            Instance?.Dispose();
            Instance = new ProjectCache(email, projectID, soldUnitID, siteRightsID, endpoint, serviceBaseUrl);
        }
    }

    /// <summary>
    /// One instance per signed-in user, holding that user's own database, separate from the project
    /// databases.
    /// </summary>
    internal class UserCache : CacheDatabase
    {
        public ProjectItemCache ProjectItemCache;

        private string Email { get; }
        private string EndPoint { get; }

        private UserCache(string email, string endPoint)
        {
            Email = email;
            EndPoint = endPoint;

            // Example: the user database is named "<sanitized>_User", so each endpoint and email
            // pair gets its own file.
            string dbPath = UrlUtilities.Sanitize(EndPoint, Email) + "_User";
            database = DependencyService.Get<ISQLite>().GetConnection(dbPath);

            // The endpoint is set first because the next line reads WS.IDEndpoint.
            WS.SetEndPoint(endPoint);
            LoginUtilities.SetUserServiceAddress(WS.IDEndpoint);

            // Built from UserData.ProjectID rather than from any argument of this constructor.
            ProjectItemCache = new ProjectItemCache(UserData.ProjectID, database);

            Analytics.SetUserID(UserData.Guid);
        }

        /// <summary>
        /// Disposes the previous user's connection before opening the new one, then tags App Center
        /// with the email.
        /// </summary>
        public static void SetUser(string email, string endpoint)
        {
            Instance?.Dispose();
            Instance = new UserCache(email, endpoint);
            AppCenter.SetUserId(email);
        }

        public static UserCache Instance { get; private set; }

        /// <summary>
        /// A new cache on each call, for the Field product type, using the product endpoint that WS
        /// currently holds.
        /// </summary>
        public ProductItemListCache GetProductItemListCache()
            => new ProductItemListCache(database, ProductTypeEnum.Field, WS.UnifiedProductEndpoint);
    }
}
