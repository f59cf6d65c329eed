/*
 * Shows the active control plans of one type as a list grouped by work package, built from the
 * shared ProjectCache control plan configuration. The constructor sets the type, wires commands
 * and subscribes to the cache's change and status events, then fills the list once. A cache change
 * rebuilds the groups, refreshes the empty-state and footer text, and raises ItemsChanged. Refresh
 * and pull-to-refresh both go through Update, which fires the outboxes before asking the cache to
 * update. DisposeViewModel removes the cache subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;

namespace Field.ViewModels
{
    internal class ControlPlanFoldersViewModel : SelectItemViewModel
    {
        public ControlPlanTypeEnum Type { get; private set; }

        public event EventHandler ItemsChanged;

        /// <summary>
        /// Re-evaluated on every access, so SetupListItems and UpdateBusy each query the cache
        /// again and see its current contents.
        /// </summary>
        private List<APP_ControlPlan> ControlPlans
            => ProjectCache.Instance.ControlPlanConfiguration.GetActiveControlPlans(Type);

        public ControlPlanFoldersViewModel(ControlPlanTypeEnum type)
        {
            IsPullToRefreshEnabled = true;

            ShowRefreshButton = true;
            PullToRefreshCommand = new Command(PullToRefresh);
            RefreshCommand = new ClickCommand(() =>
            {
                Update();
            });

            ProjectCache.Instance.ControlPlanConfiguration.CacheChanged += CacheChanged;
            ProjectCache.Instance.ControlPlanConfiguration.StatusChanged += StatusChanged;

            // Type must be set before the switch and SetupListItems, which both read it; types
            // other than the two cases leave PageTitle unset.
            Type = type;

            switch (Type)
            {
                case ControlPlanTypeEnum.InspectionPlan:
                    PageTitle = L.T("Inspection plans");
                    break;
                case ControlPlanTypeEnum.TestPlan:
                    PageTitle = L.T("Test plans");
                    break;
            }

            SetupListItems();
        }


        private void SetupListItems()
        {
            // Plans are grouped by WorkPackageID, and each group takes its name from its first
            // plan's WorkPackageName. Items within a group and the groups themselves are both
            // ordered by the Pad10 form of their names.
            var groups =
                ControlPlans.GroupBy(plan => plan.WorkPackageID)
                .Select(group => new ItemGroup(group.Select(ToListItem).OrderBy(g => g.Name.Pad10()))
                {
                    Name = group.FirstOrDefault()?.WorkPackageName
                })
                .OrderBy(group => group.Name.Pad10());
            SetCollectionFromList(groups);
        }

        private static ListItem ToListItem(APP_ControlPlan controlPlan)
        {
            return new ListItem()
            {
                ID = controlPlan.ID,
                Data = controlPlan,
                Name = controlPlan.Name,
                Navigate = true
            };
        }

        /// <summary>
        /// Sets NoData from whether any active plan exists and picks the empty-list text for the
        /// type; any type other than the two handled throws.
        /// </summary>
        private void UpdateBusy()
        {
            var hasData = ControlPlans.Any();
            NoData = !hasData;
            string noDataText;
            switch (Type)
            {
                case ControlPlanTypeEnum.InspectionPlan:
                    noDataText = L.T("No inspection plans");
                    break;
                case ControlPlanTypeEnum.TestPlan:
                    noDataText = L.T("No test plans");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(Type));
            }

            var cache = ProjectCache.Instance.ControlPlanConfiguration;
            UpdateNoData(cache, false, noDataText);

            TableFooterText = CalbedexUtil.GetUpdatedText(cache.Updating, cache.LastUpdated);
        }

        /// <summary>
        /// The outboxes are fired with true unless the call is sparse and not a pull-to-refresh,
        /// e.g. Update(sparse: true) from the refresh button passes false.
        /// </summary>
        public void Update(bool loadFromCache = false, bool sparse = false)
        {
            RegistrationUtilities.FireAllOutboxes(IsPullingToRefresh || !sparse);
            ProjectCache.Instance.ControlPlanConfiguration.Update(loadFromCache, true, true);
            UpdateBusy();
        }

        private void PullToRefresh()
        {
            IsPullingToRefresh = true;
            Update();
        }

        private void CacheChanged(object sender, object e)
        {
            SetupListItems();
            UpdateBusy();
            ItemsChanged?.Invoke(this, null);
        }

        /// <summary>
        /// The failed flag is ignored; every status change only refreshes the busy, empty and
        /// footer state.
        /// </summary>
        private void StatusChanged(object sender, bool failed)
        {
            UpdateBusy();
        }

        /// <summary>
        /// The cache is a shared instance, so without these removals its events would keep this
        /// view model reachable and still updating after disposal.
        /// </summary>
        protected override void DisposeViewModel()
        {
            ProjectCache.Instance.ControlPlanConfiguration.CacheChanged -= CacheChanged;
            ProjectCache.Instance.ControlPlanConfiguration.StatusChanged -= StatusChanged;
        }
    }
}
