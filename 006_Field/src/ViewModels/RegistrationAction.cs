/*
 * Holds two view-model types. RegistrationAction turns one of three pending sync actions
 * (checklist, task or control-plan registration) into a compact registration item and keeps the
 * source action on it. ControlPlanViewModel shows a single control plan from the project's
 * control-plan configuration cache. It picks the plan by ID when plans are already cached;
 * otherwise it starts a cache update and picks the plan up in its CacheChanged handler. It also
 * keeps busy and refresh state in step with the cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Common.DependencyServices;
using Field.Caching.Synchronization;
using Field.Service;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;

namespace Field.ViewModels
{
    public class RegistrationAction : ControlPlanRegistrationCompactItem
    {
        /// <summary>
        /// The originating queued action, kept so the item can be matched back to it.
        /// </summary>
        public IFieldSyncAction Action = null;

        public RegistrationAction(ChecklistAction action)
        {
            Action = action;
            // An ObjectID of 0 gives a localized "new" suffix, e.g. identification "A1" becomes
            // "A1 (new)".
            Title = (action.ObjectID == 0) ? action.IdentificationField + " (" + L.T("new") + ")" : action.IdentificationField;
            Detail = action.Detail;
            // The item is stamped with its construction time, not a time taken from the action.
            ModifiedDate = DateTime.Now;
            StatusColor = CalbedexColors.ColorToUInt(CalbedexColors.BlueDark);
            ControlPlanItemIDs = action.ControlPlanItemID.LYield();
            ObjectID = action.ObjectID;
            TypeID = action.TypeID;
            Guid = action.ObjectGuid;
          
          
            // Checklist items take Open or Closed from the action; task and simple registrations
            // below are always Closed.
            Status = action.Closed ? CombinedCheckStatusEnum.Closed : CombinedCheckStatusEnum.Open;
            Location = action.Location;
            PlannedID = action.PlannedID;
            Type = ControlPlanRegistrationTypeEnum.Checklist;
        }

        public string Guid;
        public int ObjectID;

        public RegistrationAction(TaskAction action)
        {
            Action = action;
            // Task items never get the "new" suffix, whatever their ObjectID.
            Title = action.IdentificationField;
            Detail = action.Title;
            ModifiedDate = DateTime.Now;
            StatusColor = CalbedexColors.ColorToUInt(CalbedexColors.BlueDark);
            ObjectID = action.ObjectID;
            Guid = action.ObjectGuid;
            ControlPlanItemIDs = action.InspectionPlanItemID.LYield();
            Status = CombinedCheckStatusEnum.Closed;
            Location = action.Location;
            PlannedID = action.PlannedID;
            Type = ControlPlanRegistrationTypeEnum.Task;
        }

        public RegistrationAction(ControlPlanRegistrationAction action)
        {
            Action = action;
            // The name gets the same "new" suffix as checklists when ObjectID is 0.
            Title = (action.ObjectID == 0) ? action.Name + " (" + L.T("new") + ")" : action.Name;
            Detail = action.Detail;
            ModifiedDate = DateTime.Now;
            StatusColor = CalbedexColors.ColorToUInt(CalbedexColors.BlueDark);
            ObjectID = action.ObjectID;
            Guid = action.ObjectGuid;
            
            ControlPlanID = action.ControlPlanID;
            // Unlike the other two constructors, this one takes its item IDs from the action's own
            // list and also sets ControlPlanID.
            ControlPlanItemIDs = action.GetItemsIDs();
            Status = CombinedCheckStatusEnum.Closed;
            Location = action.Location;
            PlannedID = action.PlannedID;
            Type = ControlPlanRegistrationTypeEnum.Simple;
        }
    }


    class ControlPlanViewModel : ViewModelBase
    {
        /// <summary>
        /// Key used for every lookup in the cache, both at setup and on each cache change.
        /// </summary>
        private int ControlPlanID { get; set; }

        private string _ZoneName;
        public string ZoneName
        {
            get { return _ZoneName; }
            set
            {
                _ZoneName = value;
                OnPropertyChanged("ZoneName");
            }
        }

        private string _RoomExternalID;
        public string RoomExternalID
        {
            get { return _RoomExternalID; }
            set
            {
                _RoomExternalID = value;
                OnPropertyChanged("RoomExternalID");
            }
        }


        private APP_ControlPlan _ControlControlPlan;
        public APP_ControlPlan ControlPlan
        {
            get { return _ControlControlPlan; }
            set
            {
                _ControlControlPlan = value;
                OnPropertyChanged("ControlPlan");
            }
        }
        private List<int> _FilteredItemIDs;
        public List<int> FilteredItemIDs
        {
            get { return _FilteredItemIDs; }
            set
            {
                _FilteredItemIDs = value;
                OnPropertyChanged("FilteredItemIDs");
            }
        }

        /// <summary>
        /// True only when the cached plan list is non-null and non-empty; it decides whether setup
        /// reads from the cache or starts an update.
        /// </summary>
        private bool HasControlPlans
        {
            get
            {
                var tasks = Cache.ControlPlans;
                return (tasks != null && tasks.Any());
            }
        }

        public int? LockedBuildingBaseID;
        public string LockedZoneName;
        public bool ZoneOnMap;

        private Caching.ControlPlanConfigurationCache Cache => Caching.ProjectCache.Instance.ControlPlanConfiguration;

        /// <summary>
        /// Each constructor stores its own optional context and then calls SetupViewModel, which
        /// reads ControlPlanID, so the ID must be assigned first.
        /// </summary>
        public ControlPlanViewModel(Int32 controlPlanID)
        {
            ControlPlanID = controlPlanID;
            SetupViewModel();
        }

        public ControlPlanViewModel(Int32 controlPlanID, string zone, int? lockedBuildingBaseID, List<int> filteredItemIDs, bool zoneOnMap)
        {
            ControlPlanID = controlPlanID;
            LockedZoneName = zone;
            ZoneOnMap = zoneOnMap;
            LockedBuildingBaseID = lockedBuildingBaseID;
            FilteredItemIDs = filteredItemIDs;

            SetupViewModel();
        }

        public ControlPlanViewModel(Int32 controlPlanID, int? lockedBuildingBaseID, string roomExternalID, List<int> filteredItemIDs)
        {
            ControlPlanID = controlPlanID;
            FilteredItemIDs = filteredItemIDs;
            RoomExternalID = roomExternalID;
            LockedBuildingBaseID = lockedBuildingBaseID;
            SetupViewModel();
        }
        public ControlPlanViewModel(Int32 controlPlanID, string elementUniqueID, List<int> filteredItemIDs, int? lockedBuildingBaseID)
        {
            ControlPlanID = controlPlanID;
            FilteredItemIDs = filteredItemIDs;
            ElementUniqueID = elementUniqueID;
            LockedBuildingBaseID = lockedBuildingBaseID;
            SetupViewModel();
        }

        public string ElementUniqueID;


        /// <summary>
        /// The CacheChanged handler is attached before any update is started, so a plan loaded by
        /// that update is still picked up. When no plans are cached and an update is already
        /// running, no second one is started, and the plan arrives through the handler.
        /// </summary>
        private void SetupViewModel()
        {
            PullToRefreshCommand = new Xamarin.Forms.Command(PullToRefresh);
            RefreshCommand = new ClickCommand(() => Update(false));
          
            Cache.CacheChanged += Configuration_CacheChanged;

            if (HasControlPlans)
            {
                ControlPlan = Cache.GetControlPlan(ControlPlanID);
            }
            else if (!Cache.Updating)
            {
                Cache.Update(false, true, true);
            }

            UpdatePageTitle();
            UpdateStatus();
        }


        private void Configuration_CacheChanged(object sender, EventArgs e)
        {
            
            // The lookup runs on every cache change, so ControlPlan follows the cache's current
            // content for this ID.
            ControlPlan = Cache.GetControlPlan(ControlPlanID);
            UpdatePageTitle();
            UpdateStatus();
        }

        void UpdateStatus()
        {
            // Busy covers both a remote update and a local load. The pull-to-refresh flag is
            // cleared only once both have finished.
            IsBusy = Cache.Updating || Cache.LoadingLocalData;
            if (!IsBusy)
                IsPullingToRefresh = false;
        }

        void UpdatePageTitle()
        {
            // The title is the plan name, plus the zone in parentheses when ZoneName is not blank.
            // For example, "Plan A" with zone "Z1" gives "Plan A (Z1)". With no plan loaded, the
            // title is " (Z1)".
            PageTitle = ControlPlan?.Name;
            if (!string.IsNullOrWhiteSpace(ZoneName))
                PageTitle += " (" + ZoneName + ")";
        }

        public void Update(bool loadFromCache = false)
        {
           
            // Only starts the cache refresh; the new plan and title are applied later by
            // Configuration_CacheChanged.
            Cache.Update(loadFromCache, true, true);
            UpdateStatus();
        }

        void PullToRefresh()
        {
            IsPullingToRefresh = true;
            Update(false);
        }
        protected override void DisposeViewModel()
        {
            base.DisposeViewModel();

            // Detaches from the shared cache so it stops updating this view model after disposal.
            Cache.CacheChanged -= Configuration_CacheChanged;

        }

    }
}
