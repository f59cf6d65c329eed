/*
 * Shows a searchable, sortable list of tasks read from a TaskListCache, opened for a task folder,
 * a custom filter, a task being linked from, or a room, zone or 3D element reached from a BIM
 * landing page. Each constructor picks the cache, the starting TaskFilter and the sort order, then
 * calls Setup. Setup hooks the cache, both outboxes and silent push notifications, and
 * DisposeViewModel unhooks them. Cache and outbox changes rebuild the list through UpdateListData,
 * which for landing-page lists also appends matching actions still in the outbox. UpdateStatus
 * then refreshes the empty text, the footer count with the filter description, the last-updated
 * text and the filter icon.
 */
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Field.Service;
using Field.Caching;
using Common.Utilities;
using Common.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Field.Models;
using Common.Models;
using Field.Caching.Synchronization;
using Field.Utilities;
using Field.ViewModels.Popups;
using BIMProxy;
using static Common.Models.PushNotifications;

namespace Field.ViewModels
{
    public class TaskListViewModel : ViewModelSearchable<TaskCompactItem>
    {
            //Footer info
        private string _FooterText;
        public string FooterText
            { get { return _FooterText; } set { _FooterText = value; OnPropertyChanged(nameof(FooterText)); }}

        private string _FooterDetailText;
        public string FooterDetailText { get { return _FooterDetailText; } set { _FooterDetailText = value; OnPropertyChanged(nameof(FooterDetailText)); } }

        /// <summary>
        /// Shows the selected icon when the task filter reports filtering or the filter list
        /// differs from the folder defaults. A null TaskFilter counts as not filtering.
        /// </summary>
        public string RegistrationFilterButtonIcon
            { get
                {
                    if(!(TaskFilter?.IsFiltering(true) ?? false) && !IsFilteringByFolder)
                        return "Filter.png";
                    return "FilterSelected.png";
                }
            }

        public bool ShowFilters => (!Field.Caching.UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject && Cache.CacheMode != TaskListCacheMode.CustomTaskFilter);
        public bool ShowDrawingButton => (!IsSelectionMode && Cache.CacheMode == TaskListCacheMode.Folder);
        /// <summary>
        /// Outside selection mode, the button shows when the project can create tasks. When the
        /// project can create sold-unit issues, it shows even in selection mode. A null project
        /// counts as false for both.
        /// </summary>
        public bool ShowComposeButton => ((!IsSelectionMode && (UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateTasks ?? false)) || (UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateSoldUnitIssues ?? false));
        public bool ShowCancelButton => (IsSelectionMode && Device.RuntimePlatform == Device.iOS);
        public bool ShowPrepareForOfflineButton => (!IsSelectionMode && !UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject);

        public bool IsSelectionMode { get; set; }
        public TaskCompactItem LinkedFromTask { get; set; }
        public TaskFilter TaskFilter { get => Filter as TaskFilter; }

        /// <summary>
        /// Only the private landing-page constructor sets these locks, and they stay false for
        /// every other entry point.
        /// </summary>
        public readonly bool IsFilterZoneLocked;
        public readonly bool IsFilterBuildingLocked;
        private readonly bool IsFromLandingPage;
        private readonly string LandingPageZoneName;
        private readonly string LandingPageRoomExternalID;
        private readonly string LandingPageElementUniqueID;
        private readonly TaskListCache Cache;

        /// <summary>
        /// Compares only the number of filters. For example, a folder with 2 default filters and a
        /// TaskFilter holding 3 gives true. An unknown folder yields a null count, which differs
        /// from any non-null count.
        /// </summary>
        private bool IsFilteringByFolder
        {
            get
            {
                var folderFilterCount = ProjectCache.Instance.TaskFolder.GetTaskFolder(Folder)?.Filters?.Count;
                var filterCount = TaskFilter?.Filters.Count;
                return (folderFilterCount != filterCount);
            }
        }

        public APP_TaskFolderTypeEnum Folder { get; private set; }
        /// <summary>
        /// The cache is keyed by project and the folder's filters. ToList gives the TaskFilter its
        /// own list, so edits to it leave folder.Filters unchanged. Tasks sort by deadline,
        /// ascending.
        /// </summary>
        public TaskListViewModel(APP_TaskFolder folder)
        {
            PageTitle = folder.Name;
            Cache = ProjectCache.Instance.GetTaskListCache(ProjectID, folder.Filters);
            Filter = new TaskFilter { Filters = folder.Filters.ToList() };
            Folder = folder.FolderType;

            OrderBy = SortType.TaskDeadline;
            OrderDirection = SortDirection.Ascending;
            Setup();
        }

        /// <summary>
        /// The cache is keyed by the custom view ID, and the filter starts as All. Folder and
        /// OrderDirection keep their defaults, and tasks sort by modified date.
        /// </summary>
        public TaskListViewModel(APP_CustomTaskFilter customFilter)
        {
            PageTitle = customFilter.Name;
            Cache = ProjectCache.Instance.GetTaskListCache(ProjectID, customFilter.ViewID);
            Filter = new TaskFilter { Filters = FolderFilterKindEnum.All.LYield() };

            OrderBy = SortType.TaskModified;
            Setup();
        }

        public TaskListViewModel(TaskCompactItem linkedFromTask)
        {
            LinkedFromTask = linkedFromTask;

            PageTitle = L.T("All tasks");
            Cache = ProjectCache.Instance.GetTaskListCache(ProjectID, FolderFilterKindEnum.All.LYield());
            Filter = new TaskFilter { Filters = FolderFilterKindEnum.All.LYield() };

            var taskConfTemplates = ProjectCache.Instance.TaskConfiguration.GetTemplates();
            // Limits the selectable templates to the kind of task being linked from.
            // SafetyObservation keeps only safety-issue templates. Normal drops safety-observation
            // templates. Any other usage keeps all templates.
            if (linkedFromTask.TypeUsage == CommentTypeUsageEnum.SafetyObservation)
            {
                TaskFilter.Templates = taskConfTemplates.Where(t => t.IsSafetyIssue).Select(FilterTaskTemplate.From).ToList();
            }
            else if (linkedFromTask.TypeUsage == CommentTypeUsageEnum.Normal)
            {
                TaskFilter.Templates = taskConfTemplates.Where(t => !t.IsSafetyObservation).Select(FilterTaskTemplate.From).ToList();
            }
            else
            {
                TaskFilter.Templates = taskConfTemplates.Select(FilterTaskTemplate.From).ToList();
            }

            // Selection mode hides the drawing and offline buttons and shows the cancel button on
            // iOS.
            IsSelectionMode = true;
            Folder = APP_TaskFolderTypeEnum.All;

            OrderBy = SortType.TaskDeadline;
            OrderDirection = SortDirection.Ascending;
            Setup();
        }

        /// <summary>
        /// With a building ID and no zone or room name, as for a 3D element, the building is
        /// locked. A room or zone name locks the zone instead. IsFromLandingPage and the stored
        /// names later select matching outbox actions in GetOutboxTasks.
        /// </summary>
        private TaskListViewModel(string pageTitle, TaskListCache cache, int? filterLockedBuildingBaseID, string zoneName = null, string roomName = null, string elementUniqueID = null, string roomExternalID = null)
        {
            PageTitle = pageTitle;

            if (filterLockedBuildingBaseID != null)
            {
                // Used when opening from Bim landing page
                if (string.IsNullOrWhiteSpace(zoneName) && string.IsNullOrWhiteSpace(roomName))
                    IsFilterBuildingLocked = true;
                else
                    IsFilterZoneLocked = true;

                var building = ProjectCache.Instance.Bim.GetBuildingData(filterLockedBuildingBaseID.Value)?.Building;
                IsFromLandingPage = true;
                LandingPageZoneName = zoneName;
                LandingPageRoomExternalID = roomExternalID;
                LandingPageElementUniqueID = elementUniqueID;
            }
            Filter = new TaskFilter { Filters = FolderFilterKindEnum.All.LYield() };
            Folder = APP_TaskFolderTypeEnum.All;

            OrderBy = SortType.TaskDeadline;
            OrderDirection = SortDirection.Ascending;

            Cache = cache;

            Setup();
        }
            /// <summary>
            /// Each factory fetches the cache for the current project. The zone cache is keyed by
            /// zone name only, while the room and element caches also use the building.
            /// </summary>
            public static TaskListViewModel CreateForRoom(string pageTitle, string roomName, string roomExternalID, int baseBuildingID)
                => new TaskListViewModel(pageTitle, ProjectCache.Instance.GetRoomTaskListCache(UserData.ProjectID, baseBuildingID, roomExternalID), baseBuildingID, roomName: roomName, roomExternalID: roomExternalID);

            public static TaskListViewModel CreateForZone(string pageTitle, string zoneName, int baseBuildingID)
                => new TaskListViewModel(pageTitle, ProjectCache.Instance.GetZoneTaskListCache(UserData.ProjectID, zoneName), baseBuildingID, zoneName:zoneName);

            public static TaskListViewModel CreateForElement3D(string pageTitle, string elementUniqueID, int baseBuildingID)
                => new TaskListViewModel(pageTitle, ProjectCache.Instance.GetElement3DTaskListCache(UserData.ProjectID, baseBuildingID, elementUniqueID), baseBuildingID, elementUniqueID: elementUniqueID);

        /// <summary>
        /// Setup must run after Cache is assigned, since it subscribes to Cache events and
        /// UpdateStatus reads Cache.
        /// </summary>
        private void Setup()
        {
            RefreshCommand = new ClickCommand(() => Update());
            PullToRefreshCommand = new Command(PullToRefresh);
            Cache.CacheChanged += TaskListCache_CacheChanged;
            Cache.StatusChanged += TaskListCache_StatusChanged;
            // Outbox changes rebuild the list and may trigger a server refresh, so unsent tasks
            // appear and synced ones get refreshed.
            Outbox<TaskAction>.Instance.Changed2 += TaskOutbox_Changed;
            Outbox<ChecklistAction>.Instance.Changed2 += ChecklistOutbox_Changed;
            FieldPushNotifications.SilentNotificationReceived += PushNotifications_SilentNotificationReceived;
            UpdateStatus();
            // After the first status update, every replacement of SearchedItems refreshes the
            // footer and icon.
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Every outbox state change rebuilds the list in the background. When an action starts
        /// syncing, two cases force a full remote update past the cooldown: the action archives
        /// associated observations, or the list is not folder-based. Otherwise the cache is only
        /// poked.
        /// </summary>
        private void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
        {
            UpdateListDataAsync();
            if (e.ActionState == ActionState.Syncing)
            {
                if (e.Action.ArchiveAssociatedObservations || Cache.CacheMode != TaskListCacheMode.Folder)
                    Cache.Update(remote: true, overrideCooldown: true);
                else
                    Cache.Poke(false, true);
            }
        }

        /// <summary>
        /// A syncing checklist action always forces a full remote update, whatever the cache mode.
        /// </summary>
        private void ChecklistOutbox_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e)
        {
            UpdateListDataAsync();
            if (e.ActionState == ActionState.Syncing)
            {
                Cache.Update(remote: true, overrideCooldown: true);
            }
        }

        /// <summary>
        /// The task is not awaited, so callers continue at once. A fault is passed to
        /// CrashReporting instead of being lost.
        /// </summary>
        private void UpdateListDataAsync()
        {
            Task.Run(UpdateListData).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// A null SearchedItems is skipped, because the footer count depends on it.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs p)
        {
            if (p.PropertyName == nameof(SearchedItems) && SearchedItems != null)
            {
                UpdateStatus();
            }
        }

        protected override void DisposeViewModel()
        {
            if (Cache != null)
            {
                Cache.CacheChanged -= TaskListCache_CacheChanged;
                Cache.StatusChanged -= TaskListCache_StatusChanged;
            }
            Outbox<TaskAction>.Instance.Changed2 -= TaskOutbox_Changed;
            Outbox<ChecklistAction>.Instance.Changed2 -= ChecklistOutbox_Changed;
            FieldPushNotifications.SilentNotificationReceived -= PushNotifications_SilentNotificationReceived;
        }

        /// <summary>
        /// Without IDs, this runs a full remote refresh past the cooldown, optionally loading
        /// cached data first. With IDs, only those tasks are fetched, on a background thread.
        /// UpdateStatus runs immediately, before any remote result; later results arrive through
        /// CacheChanged.
        /// </summary>
        public void Update(bool loadFromCache = false, List<int> taskIDs = null)
        {
            if (taskIDs == null)
                Cache.Update(loadFromCache: loadFromCache, remote: true, overrideCooldown: true);
            else
                Task.Run(() => Cache.UpdateRemoteItems(taskIDs)).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);
            UpdateStatus();
        }

            /// <summary>
            /// Counts only the searched items under the given drawing item, using the current task
            /// filter.
            /// </summary>
            public int GetCount(DrawingHierarchyItem item)
            {
                return Field.Utilities.DrawingUtilities.GetCount(SearchedItems as IEnumerable<TaskCompactItem>, item, Filter as TaskFilter);
            }

        /// <summary>
        /// Offline download covers the current search result, not the whole cache. With no results,
        /// Tasks stays null.
        /// </summary>
        public ActivityPopupViewModelBase GetOfflineDownloadViewModel()
        {
            var d = new DrawingOfflineDownloadViewModel();
            d.Tasks = SearchedUngroupedItems?.Select(x => new TaskOfflineItem(x)).ToList();
            return d;
        }

        /// <summary>
        /// The search text lives on the TaskFilter, so it is reapplied along with the other filter
        /// criteria.
        /// </summary>
        public void SetSearchText(string s)
        {
            TaskFilter.SearchText = s;
            PerformFilter();
        }

        private void PullToRefresh()
        {
            IsPullingToRefresh = true;
            Update();
        }

        /// <summary>
        /// Runs on whatever thread raises CacheChanged, rebuilding the list before the footer reads
        /// it.
        /// </summary>
        private void TaskListCache_CacheChanged(object sender, object e)
        {
            UpdateListData();
            UpdateStatus();
        }

        /// <summary>
        /// Status colors are refreshed before the copy, so the copied items carry current colors.
        /// UpdateListData can run on the event thread or on the thread pool.
        /// </summary>
        private void UpdateListData()
        {
            Cache.UpdateStatusColors();
            
            // Create new list since adding to tasks list below
            var tasks = Cache.Tasks.ToList();

            // Only landing-page lists merge unsent actions, matched by zone, room or element.
            if (IsFromLandingPage)
            {
                var outboxTasks = GetOutboxTasks();
                tasks.AddRange(outboxTasks.Select(t => new OutboxTaskCompactItem(t)));
            }

            SetCollectionFromList(tasks);
        }

        private void TaskListCache_StatusChanged(object sender, bool e)
        {
            UpdateStatus();
        }

            /// <summary>
            /// Ignores notifications that are not field notifications, do not target the task list
            /// cache, or carry no "cachelist_ids". Otherwise only the listed task IDs are fetched.
            /// </summary>
            private void PushNotifications_SilentNotificationReceived(object sender, SilentNotification notification)
            {
                var fieldNotifications = notification as FieldPushNotifications.FieldSilentNotification;
                if (fieldNotifications == null)
                    return;

                if (!fieldNotifications.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.TaskListCache))
                    return;

                if (!fieldNotifications.TryGetIDs("cachelist_ids", out List<int> updateTaskIDs))
                    return;

                Update(taskIDs: updateTaskIDs);
            }

        /// <summary>
        /// Matches search words against the title and identification field only.
        /// </summary>
        protected override bool IncludeItem(string searchString, TaskCompactItem item)
        {
            return CalbedexUtil.ContainsWords(searchString, item.TaskTitle, item.IdentificationField);
        }

        /// <summary>
        /// Uses the created date only when the filter sorts by created date. Any other sort, or a
        /// null filter, uses the modified date.
        /// </summary>
        protected override DateTime? GetOrderByDate(TaskCompactItem item)
        {
            if (TaskFilter?.Sort == TaskSorting.SortByCreatedDate)
                return item.CreatedDate;
            else
                return item.ModifiedDate;
        }

        /// <summary>
        /// The modified date accompanies the deadline, which may be null.
        /// </summary>
        protected override (DateTime? deadline, DateTime modified) GetOrderByDeadline(TaskCompactItem item)
        {
            return (item.Deadline, item.ModifiedDate);
        }

        /// <summary>
        /// The empty-list text depends on whether the project is a sold-unit project. For example,
        /// 5 items and the description "Open" give the plural form filled with 5, then a new line
        /// and "(Open)". The footer stays unchanged while SearchedItems is null.
        /// </summary>
        public void UpdateStatus()
        {
            var isSoldUnit = UserCache.Instance.ProjectItemCache.CurrentProject?.IsSoldUnitProject ?? false;
            var noDataText = isSoldUnit ? L.T("No issues") : L.T("No tasks");
            UpdateNoDataWithDefaultBehaviour(Cache, noDataText, "");


            string filterDescription = (Filter as TaskFilter)?.GetPrettyDescription();
            if (!String.IsNullOrEmpty(filterDescription)) filterDescription = "\n(" + filterDescription + ")";
            if (SearchedItems != null)
            {
                string singular = isSoldUnit ? "1 issue" : "1 task";
                string plural = isSoldUnit ? "{0} issues" : "{0} tasks";
                FooterText = Language.TranslateNumber(GetItemCount(), singular, plural) + filterDescription;
                if(Cache != null)
                    FooterDetailText = CalbedexUtil.GetUpdatedText(Cache.LastUpdated);
            }

            // The filter may have changed, so the icon binding is refreshed each time.
            OnPropertyChanged(nameof(RegistrationFilterButtonIcon));
        }

        /// <summary>
        /// Only actions whose ObjectID is 0 are taken, matched against the landing-page zone, room
        /// external ID or element unique ID. Any other cache mode returns an empty list.
        /// </summary>
        private List<TaskAction> GetOutboxTasks()
        {
            var tasks = new List<TaskAction>();
            switch (Cache.CacheMode)
            {
                case TaskListCacheMode.Zone:
                    tasks = Outbox<TaskAction>.Instance.GetActions(a => a.ObjectID == 0 && (a.Zones?.Contains(LandingPageZoneName) ?? false));
                    break;
                case TaskListCacheMode.Room:
                    tasks = Outbox<TaskAction>.Instance.GetActions(a => a.ObjectID == 0 && (a.RoomExternalID?.Equals(LandingPageRoomExternalID) ?? false));
                    break;
                case TaskListCacheMode.Element3D:
                    tasks = Outbox<TaskAction>.Instance.GetActions(a => a.ObjectID == 0 && (a.ElementUniqueID?.Equals(LandingPageElementUniqueID) ?? false));
                    break;
            }
            return tasks;
        }
    }

    /// <summary>
    /// Wraps an outbox action as a list entry marked with the translated "new". It stamps the entry
    /// with the current time and a dark blue status color. Guid carries the action's object GUID,
    /// because TaskID is 0 for the entries GetOutboxTasks selects.
    /// </summary>
    public class OutboxTaskCompactItem : TaskCompactItem
    {
        public OutboxTaskCompactItem(TaskAction action)
        {
            IdentificationField = action.IdentificationField + " (" + L.T("new") + ")";
            TaskTitle = action.Title;
            ModifiedDate = DateTime.Now;
            StatusColor = CalbedexColors.ColorToUInt(CalbedexColors.BlueDark);
            TypeID = action.TypeID;
            TaskID = action.ObjectID;
            Guid = action.ObjectGuid;
            Location = action.Location;
        }

        public string Guid { get; set; }
    }
}
