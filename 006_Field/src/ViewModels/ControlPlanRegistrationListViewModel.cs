/*
 * Shows the registrations of one control plan item, optionally narrowed to a zone, room, element
 * or building, together with header, footer and progress donut text. The constructor resolves the
 * item's plan and type from the control plan configuration, gets a per-item registration list
 * cache, subscribes to it, to the registration outboxes and to silent push notifications, fires
 * the outboxes and builds the filter. Each source of change funnels into UpdateListData, which
 * merges cached registrations with pending outbox actions, applies the zone rule, and refreshes
 * the list, donut and footer. A server receipt or a matching push notification also triggers
 * Update, which reloads the cache and fires the outboxes again. DisposeViewModel removes the same
 * subscriptions.
 */
using Common;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Models;
using static Common.Models.PushNotifications;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Field.ViewModels.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class ControlPlanRegistrationListViewModel : ViewModelSearchable<ControlPlanRegistrationCompactItem>
    {
        public APP_ControlPlanItem Item { get; }
        private string _FooterText;
        public string FooterText
        {
            get => _FooterText;
            set
            {
                _FooterText = value;
                OnPropertyChanged(nameof(FooterText));
            }
        }

        private string _FooterDetailText;
        public string FooterDetailText
        {
            get => _FooterDetailText;
            set
            {
                _FooterDetailText = value;
                OnPropertyChanged(nameof(FooterDetailText));
            }
        }

        private string _HeaderText;
        public string HeaderText
        {
            get => _HeaderText;
            set
            {
                _HeaderText = value;
                OnPropertyChanged(nameof(HeaderText));
            }
        }

        private string _HeaderDetailText1;
        public string HeaderDetailText1
        {
            get => _HeaderDetailText1;
            set
            {
                _HeaderDetailText1 = value;
                OnPropertyChanged(nameof(HeaderDetailText1));
            }
        }

        private string _HeaderDetailText2;
        public string HeaderDetailText2
        {
            get => _HeaderDetailText2;
            set
            {
                _HeaderDetailText2 = value;
                OnPropertyChanged(nameof(HeaderDetailText2));
            }
        }

        /// <summary>
        /// TypeName through ReflectedChecklistTypeID are copied once from the resolved plan, type
        /// and item in the constructor.
        /// </summary>
        public string TypeName { get; private set; }

        public string Subject { get; private set; }

        public int ReflectedChecklistTypeID { get; private set; }

        public string ZoneName { get; private set; }

        public string RoomExternalID { get; private set; }

        public int ControlPlanID { get; set; }

        public ControlPlanTypeEnum PlanType { get; set; }

        public bool IsInspectionPlan => PlanType == ControlPlanTypeEnum.InspectionPlan;

        public bool CanCreateRegistrations { get; set; }

        public ControlPlanRegistrationFilter ControlPlanRegistrationFilter => Filter as ControlPlanRegistrationFilter;

        private string _PercentageText;
        public string PercentageText
        {
            get => _PercentageText;
            set
            {
                _PercentageText = value;
                OnPropertyChanged("PercentageText");
            }
        }

        private List<APP_ExtentDonutSegment> _DonutSegments;
        public List<APP_ExtentDonutSegment> DonutSegments
        {
            get => _DonutSegments;
            set
            {
                _DonutSegments = value;
                OnPropertyChanged(nameof(DonutSegments));
            }
        }

        /// <summary>
        /// Per-item cache obtained in the constructor; its events drive list rebuilds and status
        /// updates.
        /// </summary>
        private ControlPlanRegistrationListCache ControlPlanRegistrationListCache;

        public bool IsFilterZoneLocked { get; set; }

        public bool IsFilterBuildingLocked { get; set; }

        public ControlPlanRegistrationListViewModel(
            int controlPlanItemID,
            string zoneName,
            int? filterLockedBuildingBaseID,
            string elementUniqueID,
            string roomExternalID,
            bool zoneOnMap)
        {
            // The third element of the returned tuple is not used here.
            var (controlPlan, controlPlanType, _, controlPlanItem) =
                ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(
                    controlPlanItemID);
            // The zone, if not blank, is appended in parentheses, e.g. item number "A1" with zone
            // "North" gives "A1 (North)".
            PageTitle = controlPlanItem.ItemNumber;
            if (!string.IsNullOrWhiteSpace(zoneName))
            {
                PageTitle += " (" + zoneName + ")";
            }
            Item = controlPlanItem;
            TypeName = controlPlanType.Name;
            Subject = controlPlanItem.Subject;
            ReflectedChecklistTypeID = controlPlan.ReflectedChecklistTypeID.GetValueOrDefault();
            ZoneName = zoneName;
            ControlPlanID = controlPlan.ID;
            PlanType = controlPlan.PlanType;
            CanCreateRegistrations = controlPlan.CanCreateRegistrations;
            RoomExternalID = roomExternalID;

            RefreshCommand = new ClickCommand(async () => await Update());
            PullToRefreshCommand = new Command(ExecutePullToRefresh);

            ControlPlanRegistrationListCache = ProjectCache.Instance.GetControlPlanRegistrationListCache(
                ProjectID,
                controlPlanItemID.LYield());
            ControlPlanRegistrationListCache.CacheChanged += Cache_CacheChanged;
            ControlPlanRegistrationListCache.StatusChanged += Cache_StatusChanged;

            // TaskAction outbox events only matter for inspection plans, matching
            // GetAllRegistrationOutboxes.
            if (IsInspectionPlan)
            {
                Outbox<TaskAction>.Instance.Changed2 += InspectionPlanOutbox_Changed;
            }
            FieldPushNotifications.SilentNotificationReceived += PushNotifications_SilentNotificationReceived;
            Outbox<ControlPlanRegistrationAction>.Instance.Changed2 += ControlPlanOutbox_Changed;
            Outbox<ChecklistAction>.Instance.Changed2 += ChecklistOutbox_Changed;

            // Fires each registration outbox without forcing a resend, so pending actions are sent
            // as soon as the list opens.
            GetAllRegistrationOutboxes().ForEach(x => x.Fire(false));

            BIMProxy.ViewBuilding filterBuilding = null;
            // With a locked building and no zone or room the building filter is locked; with a
            // zone or room given the zone filter is locked instead. filterBuilding stays null when
            // no building ID is given or no building data is found for it.
            if (filterLockedBuildingBaseID.HasValue)
            {
                if (string.IsNullOrWhiteSpace(ZoneName) && string.IsNullOrWhiteSpace(roomExternalID))
                {
                    IsFilterBuildingLocked = true;
                }
                else
                {
                    IsFilterZoneLocked = true;
                }
                filterBuilding = ProjectCache.Instance.Bim.GetBuildingData(filterLockedBuildingBaseID.Value)
                    ?.Building;
            }

            // Building becomes the map entry when the zone is shown on the map, otherwise it is
            // built from filterBuilding, which may be null.
            Filter = new ControlPlanRegistrationFilter(controlPlan.PlanType)
            {
                PlanID = controlPlan.ID,
                ItemIDs = controlPlanItemID.LYield(),
                Zones = zoneName?.LYield(),
                Building =
                    zoneOnMap
                    ? FilterBuildingItem.Map
                    : FilterBuildingItem.From(filterBuilding),
                ElementUniqueID = elementUniqueID,
                RoomExternalID = roomExternalID
            };

            OrderBy = SortType.CreatedDate;
            OrderDirection = SortDirection.Descending;

            HeaderText = controlPlanItem.GetSubjectWithNumber();
            // Joins the type name and plan name with " · ".
            HeaderDetailText1 = CalbedexUtil.Join(" · ", controlPlanType.Name, controlPlan.Name);
            HeaderDetailText2 = zoneName;
            UpdateStatus();
            // Subscribed after the first UpdateStatus, so later replacements of SearchedItems
            // refresh the footer.
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Reacts only to SearchedItems being replaced with a non-null collection, keeping the
        /// footer count in step with the shown list.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs p)
        {
            if (p.PropertyName == nameof(SearchedItems))
            {
                if (SearchedItems != null)
                {
                    UpdateStatus();
                }
            }
        }

        protected override void DisposeViewModel()
        {
            PropertyChanged -= OnPropertyChanged;
            ControlPlanRegistrationListCache.CacheChanged -= Cache_CacheChanged;
            ControlPlanRegistrationListCache.StatusChanged -= Cache_StatusChanged;

            // Uses the same IsInspectionPlan check as the constructor, so the TaskAction handler
            // is removed only when it was added.
            if (IsInspectionPlan)
            {
                Outbox<TaskAction>.Instance.Changed2 -= InspectionPlanOutbox_Changed;
            }
            FieldPushNotifications.SilentNotificationReceived -= PushNotifications_SilentNotificationReceived;
            Outbox<ControlPlanRegistrationAction>.Instance.Changed2 -= ControlPlanOutbox_Changed;
            Outbox<ChecklistAction>.Instance.Changed2 -= ChecklistOutbox_Changed;
        }

        /// <summary>
        /// The list is rebuilt on a background task with faults sent to crash reporting, so the
        /// outbox event is not held up; once the server has received the action, a full Update
        /// reloads the cache.
        /// </summary>
        private async void ControlPlanOutbox_Changed(object sender, ActionStateChangedEventArgs<ControlPlanRegistrationAction> e)
        {
            Task.Run(() => UpdateListData())
                .ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);
            if (e.ActionState == ActionState.ReceivedFromServer)
            {
                await Update();
            }
        }

        /// <summary>
        /// Checklist actions for other control plan items are ignored.
        /// </summary>
        private async void ChecklistOutbox_Changed(object sender, ActionStateChangedEventArgs<ChecklistAction> e)
        {
            if (e.Action.ControlPlanItemID != Item.ID)
                return;

            Task.Run(() => UpdateListData())
                .ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);
            if (e.ActionState == ActionState.ReceivedFromServer)
            {
                await Update();
            }
        }

        /// <summary>
        /// Same pattern as the other outbox handlers, limited to task actions for this inspection
        /// plan item.
        /// </summary>
        private async void InspectionPlanOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
        {
            if (e.Action.InspectionPlanItemID != Item.ID)
                return;

            Task.Run(() => UpdateListData());
            if (e.ActionState == ActionState.ReceivedFromServer)
            {
                await Update();
            }
        }

        /// <summary>
        /// Returns at once while busy. Otherwise the cache update is requested, the outboxes are
        /// fired, and the status text is refreshed right away.
        /// </summary>
        public async Task Update(bool loadFromCache = false, bool forceResend = false)
        {
            if (IsBusy)
                return;

            ControlPlanRegistrationListCache.Update(loadFromCache, true, true);
            GetAllRegistrationOutboxes().ForEach(x => x.Fire(forceResend));
            UpdateStatus();
        }

        /// <summary>
        /// Pull-to-refresh forces the outboxes to resend, unlike the refresh button.
        /// </summary>
        private async void ExecutePullToRefresh()
        {
            IsPullingToRefresh = true;
            await Update(false, true);
        }

        public int GetCount(BIMProxy.DrawingHierarchyItem item)
        {
            // If SearchedItems is not an ObservableCollection, the cast yields null.
            return DrawingUtilities.GetCount(SearchedItems as ObservableCollection<ControlPlanRegistrationCompactItem>, item, null);
        }

        private void Cache_CacheChanged(object sender, object e)
        {
            UpdateListData();
        }

        /// <summary>
        /// Builds the shown list from the cache plus pending outbox actions for this item, so
        /// unsent work appears alongside server data. A missing cache list counts as empty.
        /// </summary>
        private void UpdateListData()
        {
            var outboxItems = RegistrationUtilities.GetAllTypeRegistrationActionsFromItemIDs(
                Item.ID.LYield(), IsInspectionPlan);

            var fromCache = ControlPlanRegistrationListCache.GetRegistrations(Item.ID)?.ToList() ??
                            new List<ControlPlanRegistrationCompactItem>();

            // Insert items from outbox
            foreach (var outboxItem in outboxItems)
            {
                // ObjectID 0 means the server has not created the registration yet.
                if (outboxItem.ObjectID == 0)
                {
                    // If an item was offline drawed, and now got a PlannedID from server, remove the old offline drawed entry
                    if (outboxItem.PlannedID != null)
                    {
                        fromCache.RemoveAll(x => x.PlannedID == outboxItem.PlannedID);
                    }

                    // Item not created on the server yet, insert simple compact item representation
                    fromCache.Add((ControlPlanRegistrationCompactItem)outboxItem);
                }
                else
                {
                    // Update cached item with edited data information from action
                    var cachedIndex = fromCache.FindIndex(t => t.ID == outboxItem.ObjectID);
                    // Registrations already on the server but with pending edits keep their cached
                    // data and are only marked with the dark blue status colour.
                    if (cachedIndex >= 0)
                    {
                        fromCache[cachedIndex].StatusColor = CalbedexColors.ColorToUInt(CalbedexColors.BlueDark);
                    }
                }
            }

            // With a zone set, a registration is kept if its checklist's planned zone or one of
            // its location zones matches, e.g. for zone "B2" an entry with no checklist and
            // location zones ["B2"] stays, while one planned in "B1" with no location zones is
            // dropped. Outbox entries added above are filtered the same way.
            if (!string.IsNullOrWhiteSpace(ZoneName))
            {
                fromCache.RemoveAll(registration =>
                    registration.Checklist?.PlannedZoneName != ZoneName &&
                    registration.Location?.Zones?.Contains(ZoneName) != true);
            }

            SetCollectionFromList(fromCache);

            // The donut is only reloaded when at least one registration remains; otherwise the
            // previous donut values stay.
            if (fromCache.Any())
            {
                UpdateDonutData();
            }
            UpdateStatus();
        }

        /// <summary>
        /// Only failures refresh the status here; cache changes are handled through
        /// Cache_CacheChanged.
        /// </summary>
        private void Cache_StatusChanged(object sender, bool failed)
        {
            if (failed)
            {
                UpdateStatus();
            }
        }

        protected override bool IncludeItem(string searchString, ControlPlanRegistrationCompactItem item)
        {
            // Search matches words against each registration's title and detail.
            return CalbedexUtil.ContainsWords(searchString, item.Title, item.Detail);
        }

        protected override DateTime? GetOrderByDate(ControlPlanRegistrationCompactItem item)
        {
            // Created date is used only when the filter asks for it; any other sort, or a filter
            // that is not a ControlPlanRegistrationFilter, orders by modified date.
            if (ControlPlanRegistrationFilter?.Sort == RegistrationSorting.SortByCreatedDate)
            {
                return item.CreatedDate;
            }
            else
            {
                return item.ModifiedDate;
            }
        }

        /// <summary>
        /// Updates the empty-state text from the cache, then the footer. The filter description
        /// goes on a new line in parentheses, e.g. 3 items and description "Open" give "3
        /// registrations" followed by "\n(Open)". The footer is left untouched while SearchedItems
        /// is null.
        /// </summary>
        private void UpdateStatus()
        {
            UpdateNoDataWithDefaultBehaviour(ControlPlanRegistrationListCache,
                L.T("No registrations"));

            var itemCount = GetItemCount();

            var filterDescription = (Filter as ControlPlanRegistrationFilter)?.GetPrettyDescription();
            if (!string.IsNullOrEmpty(filterDescription))
            {
                filterDescription = "\n(" + filterDescription + ")";
            }
            if (SearchedItems != null)
            {
                FooterText = Language.TranslateNumber(itemCount, "1 registration", "{0} registrations") + filterDescription;
                FooterDetailText = CalbedexUtil.GetUpdatedText(ControlPlanRegistrationListCache.LastUpdated);
            }
        }

        public BimSelection GetSelection()
        {
            return ProjectCache.Instance.Settings.GetSelection();
        }

        public ActivityPopupViewModelBase GetOfflineDownloadViewModel()
        {
            var checklists = new List<ChecklistOfflineItem>();
            var tasks = new List<TaskOfflineItem>();
            var outboxes = new List<ChecklistOfflineItem>();

            // Pending outbox entries are excluded, since they have no server copy to download.
            var items = (SearchedUngroupedItems?.ToList() ?? new List<ControlPlanRegistrationCompactItem>())
                .Where(result => !(result is RegistrationAction));
            foreach (var registration in items)
            {
                if (registration == null)
                    continue;

                // Task registrations go to Tasks, Checklist registrations go to the list named
                // outboxes that feeds Checklists, and every other type goes to the list named
                // checklists that feeds ControlPlanRegistrations.
                if (registration.Type == ControlPlanRegistrationTypeEnum.Task)
                {
                    tasks.Add(new TaskOfflineItem(registration));
                }
                else if (registration.Type == ControlPlanRegistrationTypeEnum.Checklist)
                {
                    outboxes.Add(new ChecklistOfflineItem(registration));
                }
                else
                {
                    checklists.Add(new ChecklistOfflineItem(registration));
                }
            }
            return new DrawingOfflineDownloadViewModel
            {
                ControlPlanRegistrations = checklists,
                Tasks = tasks,
                Checklists = outboxes
            };
        }

        /// <summary>
        /// Takes item IDs from a registration list cache notification, or for inspection plans from
        /// a task list cache notification, and updates when this item's ID is among them; other
        /// notifications leave ids empty.
        /// </summary>
        private void PushNotifications_SilentNotificationReceived(
            object sender, SilentNotification notification)
        {
            if (!(notification is FieldPushNotifications.FieldSilentNotification fieldNotification))
                return;

            List<int> ids = new List<int>();
            if (fieldNotification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.ControlPlanRegistrationListCache) &&
                fieldNotification.TryGetIDs("cachelist_ids", out List<int> cachelistItemIDs))
            {
                ids = cachelistItemIDs;
            }
            else if (
                PlanType == ControlPlanTypeEnum.InspectionPlan &&
                fieldNotification.IsUpdateCachesAndHasCacheType(FieldPushNotifications.CacheTypes.TaskListCache) &&
                fieldNotification.TryGetIDs("controlplan_itemid", out List<int> relatedTasks))
            {
                ids = relatedTasks;
            }

            if (ids.Contains(Item.ID))
            {
                Update(false, false);
            }
        }

        /// <summary>
        /// Shows locally cached extent data first, then loads remote data and applies it only if it
        /// differs from what is shown. The catch matters because exceptions from this async void
        /// method have no caller to observe them.
        /// </summary>
        private async void UpdateDonutData()
        {
            try
            {
                var extentData = await ProjectCache.Instance
                    .GetControlPlanItemExtentsCache(ProjectID)
                    .GetExtentDataForControlPlanItem(Item.ID);
                if (extentData != null)
                {
                    SetDonutData(extentData);
                }

                var remoteExtentData = await ProjectCache.Instance
                    .GetControlPlanItemExtentsCache(ProjectID)
                    .LoadExtentDataForControlPlanItem(Item.ID);
                if (remoteExtentData != null &&
                    ControlPlanItemExtentDataUtilities.HasDonutDataChanged(DonutSegments, PercentageText, remoteExtentData))
                {
                    SetDonutData(remoteExtentData);
                }
            }
            catch (Exception ex)
            {
                CrashReporting.ReportError(ex);
            }
        }

        /// <summary>
        /// Marshals to the main thread because callers, such as UpdateListData run through
        /// Task.Run, may be on a background thread while these properties are bound.
        /// </summary>
        private void SetDonutData(APP_ControlPlanItemExtentData extentData)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                PercentageText = extentData.MergedExtent.PercentageText;
                DonutSegments = extentData.MergedExtent.DonutSegments;
            });
        }

        /// <summary>
        /// The checklist and registration outboxes are always included; the task outbox is added
        /// only for inspection plans.
        /// </summary>
        private List<IOutbox> GetAllRegistrationOutboxes()
        {
            var outboxes = new List<IOutbox>
            {
                Outbox<ChecklistAction>.Instance,
                Outbox<ControlPlanRegistrationAction>.Instance
            };
            if (IsInspectionPlan)
            {
                outboxes.Add(Outbox<TaskAction>.Instance);
            }
            return outboxes;
        }
    }
}
