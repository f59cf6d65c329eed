/*
 * Shows one list of checklists. The list can come from a checklist type, from a saved custom
 * filter, or from a landing page for a room, zone or 3D element. Each constructor sets up the
 * filter and picks a cache, then calls Setup. Setup subscribes to cache changes, outbox changes
 * and silent push notifications, and DisposeViewModel removes those same handlers. UpdateListData
 * merges the cached checklists of the current Status with new checklists still waiting in the
 * outbox. UpdateStatus then refreshes the empty-list text and the footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BIMProxy;

using Common.Caching.Synchronization;
using Common.Models;
using static Common.Models.PushNotifications;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Services;
using Field.Utilities;
using Field.ViewModels.Popups;
using Xamarin.Forms;

namespace Field.ViewModels {
    /// <summary>
    /// Items are ChecklistCompactItem. New unsynced checklists appear as
    /// OutboxChecklistCompactItem, so both kinds share one sorted and searchable list.
    /// </summary>
    public class ChecklistListViewModel : ViewModelSearchable<ChecklistCompactItem> {
        private ChecklistStatusEnum _Status;
        public ChecklistStatusEnum Status {
            get { return _Status; }
            // Setting the status does not raise PropertyChanged. It narrows the filter and
            // rebuilds the list, and the rebuild refreshes the footer through UpdateStatus.
            set {
                _Status = value;
                ChecklistFilter.SetStatus(value);
                UpdateListData();
            }
        }
        private string _FooterText;
        public string FooterText {
            get { return _FooterText; }
            set {
                _FooterText = value;
                OnPropertyChanged(nameof(FooterText));
            }
        }
        private string _FooterDetailText;
        public string FooterDetailText {
            get { return _FooterDetailText; }
            set {
                _FooterDetailText = value;
                OnPropertyChanged(nameof(FooterDetailText));
            }
        }

        public event EventHandler ListUpdated;

        /// <summary>
        /// Only the landing-page constructor sets these three flags. Exactly one of the two lock
        /// flags ends up true there.
        /// </summary>
        public readonly bool IsFromLandingPage;
        public readonly bool IsFilterZoneLocked;
        public readonly bool IsFilterBuildingLocked;

        public ChecklistTypeIdentifier TypeIdentifier { get; }
        public List<string> ZoneNames { get; }
        public string TypeName => Template?.Name;
        /// <summary>
        /// With no TypeIdentifier, as in the custom-filter constructor, the lookup uses type ID 0.
        /// </summary>
        public Models.Checklist.ChecklistTemplate Template => ProjectCache.Instance.ChecklistConfiguration.GetTemplate(TypeIdentifier?.TypeID ?? 0);
        public bool? TemplateIsActive => Template?.IsActive;
        public bool DownloadEnabled => this.GetItemCount() > 0; // Show button also when from map, so we can download based on template instead of spatialdata

        public ChecklistFilter ChecklistFilter => Filter as ChecklistFilter;
        public bool ShowFilterButton => Cache.CacheMode != ChecklistListCacheMode.CustomFilter;
        public bool ShowDrawingButton => (!IsFromLandingPage && Cache.CacheMode != ChecklistListCacheMode.CustomFilter);
        /// <summary>
        /// Creating is allowed by an active template that permits new checklists for this type. For
        /// custom-filter and landing-page lists, the current project's checklist permission also
        /// allows it.
        /// </summary>
        public bool ShowComposeButton {
            get {
                if (TemplateIsActive == true && Template?.CanCreateNewChecklists(TypeIdentifier) == true) {
                    return true;
                }
                if (IsCustomFilter || IsFromLandingPage) {
                    return UserCache.Instance.ProjectItemCache.CurrentProject?.CanCreateChecklists == true;
                }
                return false;
            }
        }

        public bool ShowDownloadButton => HasWriteAccess;

        private Caching.ChecklistListCache Cache;

        public bool IsCustomFilter => Cache.CacheMode == ChecklistListCacheMode.CustomFilter;
        private bool HasWriteAccess => Template.HasWriteAccessToExistingChecklists() || AnyItemsWithWriteAccess;
        /// <summary>
        /// Per-item write access only counts for landing-page and custom-filter lists, whose items
        /// can mix templates.
        /// </summary>
        private bool AnyItemsWithWriteAccess => (IsFromLandingPage || Cache.CacheMode == ChecklistListCacheMode.CustomFilter) && UngroupedItems.AnyChecklistCompactItemsWithWriteAccess();


        /// <summary>
        /// TypeIdentifier must be set before Filter, because Template, and so IgnoreIdentifiers, is
        /// looked up from it. Cache must be set before Setup, which subscribes to its events.
        /// </summary>
        public ChecklistListViewModel(ChecklistTypeIdentifier identifier) : base() {
            this.TypeIdentifier = identifier;
            Filter = new ChecklistFilter {
                TypeIdentifier = identifier,
                IgnoreIdentifiers = Template.IsAttachedToInactiveControlPlan()
            };
            PageTitle = TypeName;
            Cache = ProjectCache.Instance.GetChecklistListCache(ProjectID, TypeIdentifier);
            OrderBy = SortType.Modified;
            OrderDirection = SortDirection.Descending;
            PropertyChanged += OnPropertyChanged;
            Setup();
            UpdateStatus();
        }

        /// <summary>
        /// A custom-filter list has no TypeIdentifier, ignores type identifiers in the filter and
        /// keeps the cache's own order (SortType.Undefined).
        /// </summary>
        public ChecklistListViewModel(APP_CustomChecklistFilter filter) : base() {
            PageTitle = filter.Name;
            Cache = ProjectCache.Instance.GetCustomFilterChecklistListCache(ProjectID, filter.ViewID);
            Filter = new ChecklistFilter {
                IgnoreIdentifiers = true,
            };
            OrderBy = SortType.Undefined;
            PropertyChanged += OnPropertyChanged;
            Setup();
            UpdateStatus();
        }

        /// <summary>
        /// The building is locked when both zone and room names are blank, otherwise the zone is
        /// locked. CreateForRoom passes only a room name, so the zone is locked while Zones stays
        /// null with ShowAll. CreateForElement3D passes neither, so the building is locked. With
        /// zoneOnMap, the map item replaces the resolved building.
        /// </summary>
        public ChecklistListViewModel(string pageTitle, ChecklistListCache cache, int filterLockedBuildingBaseID, string zoneName = null, string roomExternalID = null, string roomName = null, string elementUniqueID = null, bool zoneOnMap = false) : base() {
            PageTitle = pageTitle;
            IsFromLandingPage = true;
            ViewBuilding building = null;
            if (string.IsNullOrWhiteSpace(zoneName) && string.IsNullOrWhiteSpace(roomName)) {
                IsFilterBuildingLocked = true;
            } else {
                IsFilterZoneLocked = true;
            }
            building = ProjectCache.Instance.Bim.GetBuildingData(filterLockedBuildingBaseID)?.Building;

            Filter = new ChecklistFilter {
                IgnoreIdentifiers = true,
                Building = zoneOnMap ? FilterBuildingItem.Map : FilterBuildingItem.From(building),
                Zones = zoneName != null ? new List<string> { zoneName } : null,
                RoomExternalID = roomExternalID,
                ElementUniqueID = elementUniqueID,
                ZoneSelectionType = zoneName != null ? FilterSelectionType.ShowSelectedItems : FilterSelectionType.ShowAll,
                BuildingSelectionType = FilterSelectionType.ShowSelectedItems
            };
            OrderBy = SortType.Modified;
            OrderDirection = SortDirection.Descending;
            PropertyChanged += OnPropertyChanged;
            Cache = cache;
            Setup();
            // UpdateListData also calls UpdateStatus, so this constructor builds the list at once
            // rather than only setting the status text.
            UpdateListData();
        }

        
        public static ChecklistListViewModel CreateForRoom(int projectID, string pageTitle, string roomName, string roomExternalID, int baseBuildingID) {
            return new ChecklistListViewModel(pageTitle, ProjectCache.Instance.GetRoomChecklistListCache(projectID, baseBuildingID, roomExternalID, false), baseBuildingID, roomExternalID: roomExternalID, roomName: roomName);
        }

        public static ChecklistListViewModel CreateForZone(int projectID, string pageTitle, string zoneName, int baseBuildingID, bool zoneOnMap) {
            return new ChecklistListViewModel(pageTitle, ProjectCache.Instance.GetZoneChecklistListCache(projectID, zoneName, false), baseBuildingID, zoneName: zoneName, zoneOnMap: zoneOnMap);
        }

        public static ChecklistListViewModel CreateForElement3D(int projectID, string pageTitle, string elementUniqueID, int baseBuildingID) {
            return new ChecklistListViewModel(pageTitle, ProjectCache.Instance.GetElement3DChecklistListCache(projectID, baseBuildingID, elementUniqueID, false), baseBuildingID, elementUniqueID: elementUniqueID);
        }

        private void Setup() {
            // Refresh and pull-to-refresh both run a full cache update rather than a reload from
            // the local cache.
            RefreshCommand = new ClickCommand(async () => { await Update(false); });
            PullToRefreshCommand = new Command(ExecutePullToRefresh);
            Cache.CacheChanged += Cache_CacheChanged;
            Cache.StatusChanged += Cache_StatusChanged;
            FieldPushNotifications.SilentNotificationReceived += PushNotifications_SilentNotificationReceived;
            Outbox<ChecklistAction>.Instance.Changed2 += Outbox_Changed;
            (Outbox<ChecklistAction>.Instance as IOutbox).Fire(false);          // Gather actions from cache
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs p) {
            // Search results changed, so the footer count and the empty-state text are recomputed.
            if (p.PropertyName == "SearchedItems" && SearchedItems != null) {
                UpdateStatus();
            }
        }

        /// <summary>
        /// Removes every handler added in Setup and the constructors. Otherwise the static outbox
        /// and notification events would keep this view model alive.
        /// </summary>
        protected override void DisposeViewModel() {
            PropertyChanged -= OnPropertyChanged;
            if (Cache != null) {
                Cache.CacheChanged -= Cache_CacheChanged;
                Cache.StatusChanged -= Cache_StatusChanged;
            }
            FieldPushNotifications.SilentNotificationReceived -= PushNotifications_SilentNotificationReceived;
            Outbox<ChecklistAction>.Instance.Changed2 -= Outbox_Changed;
        }

        /// <summary>
        /// The list is rebuilt on a background task, and faults are sent to crash reporting. When
        /// an action succeeds, the cache is refreshed as well, because the new checklist should now
        /// exist in the cache under its own ID.
        /// </summary>
        private async void Outbox_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e) {
            Task.Run(() => {
                UpdateListData();
            }).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);

            if (e.ActionState == ActionState.Success) {
                await Update(false);
            }
        }


        public async Task Update(bool loadFromCache = false, List<int> checklistIDs = null, int? typeID = null) {
            // A refresh requested while busy is dropped, not queued.
            if (IsBusy) {
                return;
            }
            // A partial update needs both the IDs and the type ID. If either is missing, the whole
            // list cache is updated.
            if (checklistIDs == null || !typeID.HasValue) {
                Cache.Update(loadFromCache);
            } else {
                Cache.UpdateChecklists(checklistIDs, typeID.Value);
            }
            (Outbox<ChecklistAction>.Instance as IOutbox).Fire(false);      // Gather actions from cache
            UpdateStatus();
        }

        private async void ExecutePullToRefresh() {
            IsPullingToRefresh = true;
            await Update(false);
        }

        public int GetCount(DrawingHierarchyItem item) {
            return DrawingUtilities.GetCount(SearchedUngroupedItems, item, ChecklistFilter);
        }

        public int GetCount(ChecklistStatusEnum status) {
            // The filter is cloned so that counting another status leaves the live filter
            // unchanged. A null count becomes 0.
            var filter = (ChecklistFilter)ChecklistFilter.Clone();
            filter.SetStatus(status);
            return Cache.GetCount(filter).GetValueOrDefault();
        }

        private void Cache_CacheChanged(object sender, object e) {
            UpdateListData();
        }

        private void UpdateListData() {
            // Only outbox actions whose Closed flag matches the shown status are added. Completed
            // status takes closed actions, and any other status takes open ones.
            bool isClosed = Status == ChecklistStatusEnum.Completed;
            List<ChecklistAction> actions;
            if (IsFromLandingPage) {
                // No filter way, or other
                var ignoreIdentifiers = ((ChecklistFilter)Filter).IgnoreIdentifiers;
                // From a landing page, only new actions of the current status match: those whose
                // type matches (or identifiers are ignored) while the cache is in Folder mode, and
                // those without a control plan item, whatever their type.
                actions = Outbox<ChecklistAction>.Instance.GetActions(a => a.ObjectID == 0 && a.Closed == isClosed && (((ignoreIdentifiers || a.GetIdentifier().IsEqual(TypeIdentifier)) && Cache.CacheMode == ChecklistListCacheMode.Folder) || a.ControlPlanItemID == 0)).ToList();
            } else {
                // With filter / From project menu list
                actions = Outbox<ChecklistAction>.Instance.GetActions(a => a.ObjectID == 0 && a.GetIdentifier().IsEqual(TypeIdentifier) && a.Closed == isClosed).ToList();
            }
            // If the cache returns no list for this status, combined stays null and the outbox
            // actions are not shown.
            var combined = Cache.GetChecklists(Status)?.ToList();
            combined?.AddRange(actions.Select(c => new OutboxChecklistCompactItem(c)));
            SetCollectionFromList(combined);
            UpdateStatus();
            if (IsFromLandingPage || CacheUpdated()) {  // Check if cache has been updated, so that we don't reset filters etc. if nothing has changed.
                ListUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Cache_StatusChanged(object sender, bool failed) {
            // Successful cache status changes are already followed by CacheChanged, so only
            // failures refresh the status here.
            if (failed) {
                UpdateStatus();
            }
        }

        protected override bool IncludeItem(string searchString, ChecklistCompactItem item) {
            // A search matches when its words are found in the title or the detail text.
            return CalbedexUtil.ContainsWords(searchString, item.Title, item.Detail);
        }

        protected override DateTime? GetOrderByDate(ChecklistCompactItem item) {
            // Outbox items get DateTime.Now on each rebuild, so with the default descending
            // Modified order they sort first.
            return item.Modified;
        }

        private void UpdateStatus() {
            string noItemsDescription = string.Empty;
            // Statuses not listed here keep an empty description.
            switch (Status) {
            case ChecklistStatusEnum.Planned:
                noItemsDescription = L.T("You have no planned checklists.");
                break;
            case ChecklistStatusEnum.Started:
                noItemsDescription = L.T("You have no started checklists.");
                break;
            case ChecklistStatusEnum.Completed:
                noItemsDescription = L.T("You have no completed checklists.");
                break;
            }

            UpdateNoDataWithDefaultBehaviour(Cache, L.T("No checklists"), noItemsDescription, true);

            var filterCount = GetItemCount();
            // The filter description is placed on its own line in parentheses. For example, three
            // items with a description "Building 2" give the plural count text followed by
            // "\n(Building 2)".
            var descriptionText = (Filter as ChecklistFilter)?.GetPrettyDescription();
            if (!string.IsNullOrEmpty(descriptionText)) {
                descriptionText = "\n(" + descriptionText + ")";
            }

            if (SearchedItems != null) {
                FooterText = filterCount.TranslateNumber("1 checklist", "{0} checklists") + descriptionText;
                if (Cache != null) {
                    FooterDetailText = CalbedexUtil.GetUpdatedText(Cache.LastUpdated);
                }
            }
        }

        public BimSelection GetSelection() {
            return ProjectCache.Instance.Settings.GetSelection();
        }

        public ActivityPopupViewModelBase GetOfflineDownloadViewModel() {
            // Landing-page and custom-filter lists only offer checklists the user can write to.
            // Other lists offer all searched items.
            var checklists = (IsFromLandingPage || Cache.CacheMode == ChecklistListCacheMode.CustomFilter) ? SearchedUngroupedItems.GetItemsWithWriteAccess() : SearchedUngroupedItems?.ToList();
            return new DrawingOfflineDownloadViewModel {
                Checklists = checklists?.Select(x => new ChecklistOfflineItem(x))?.ToList(),
            };
        }

        private void PushNotifications_SilentNotificationReceived(object sender, SilentNotification notification) {
            var fieldNotification = notification as FieldPushNotifications.FieldSilentNotification;
            if (fieldNotification == null) {
                return;
            }

            // Only notifications that ask to update checklist list caches are handled.
            if (!fieldNotification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.ChecklistListCache)) {
                return;
            }

            // Both the checklist IDs and the type ID must be present, and the type must match this
            // list. Custom-filter and landing-page lists have no TypeIdentifier, so they ignore
            // these notifications. The partial Update call is not awaited.
            if (fieldNotification.TryGetIDs("cachelist_ids", out var ids)
                && fieldNotification.TryGetTypeIDs("checklist_typeid", out var typeID)
                && TypeIdentifier != null
                && typeID == TypeIdentifier.TypeID) {
                Update(checklistIDs: ids, typeID: TypeIdentifier.TypeID);
            }
        }

        /// <summary>
        /// Treats the list as changed when either timestamp is missing. Otherwise it only counts as
        /// changed when the list cache was updated after the checklist folder.
        /// </summary>
        private bool CacheUpdated() {
            var lastUpdated = Cache.LastUpdated;
            if (!lastUpdated.HasValue) {
                return true;
            }

            if (!ProjectCache.Instance.ChecklistFolder.LastUpdated.HasValue) {
                return true;
            }

            return Cache.LastUpdated > ProjectCache.Instance.ChecklistFolder.LastUpdated;
        }
    }

    /// <summary>
    /// Builds a list item for a checklist that so far exists only as an outbox action.
    /// </summary>
    public class OutboxChecklistCompactItem : ChecklistCompactItem {
        public OutboxChecklistCompactItem(ChecklistAction action) {
            Title = action.IdentificationField + " (" + L.T("new") + ")";
            Detail = action.Detail;
            Modified = DateTime.Now;
            StatusColor = CalbedexColors.BlueDark.ColorToUInt();
            TypeID = action.TypeID;
            WorkPackageID = action.WorkPackageID;
            WorkFlowID = action.WorkFlowID;
            // The list always holds one entry, even when the action has no control plan item (ID
            // 0).
            ControlPlanItemIDs = new List<int> { action.ControlPlanItemID };
            ID = action.ObjectID;
            Guid = action.ObjectGuid;
            // A planned ID wins and makes the item Planned. Otherwise Closed decides between
            // Completed and Started.
            Status = action.PlannedID != null ? ChecklistStatusEnum.Planned : (action.Closed ? ChecklistStatusEnum.Completed : ChecklistStatusEnum.Started);
            ModifiedBySiteUserID = action.ModifiedBySiteUserID;
            CreatedBySiteUserID = action.CreatedBySiteUserID;
            Location = action.Location;
            PlannedID = action.PlannedID;
        }

        public string Guid { get; set; }
    }
}
