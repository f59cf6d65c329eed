/*
 * Shows the project's buildings from the BIM cache as a pickable popup list and raises
 * BuildingSelected with the chosen BuildingData. The constructor either fills the list from
 * already cached buildings or starts a remote update and shows the loading or empty status. Cache
 * change and failure events then refresh the list and status, and pull-to-refresh requests another
 * remote update. After each fill, a background task writes per-building counts from the supplied
 * delegate into the item details. DisposePage detaches every handler the constructor attached.
 */
using BIMProxy;
using Field.Caching;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Field.ViewModels;
using Field.Models;
using Common.Controls;
using Common.Views.Popups;
using Common.Caching;
using Common.Utilities;
using Common.ViewModels;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Common.Views.Lists;

namespace Field.Views.Popups
{
    public class BuildingSelectionPage : SelectItemPopupPage
    {
        private readonly BuildingData SelectedBuilding;
        /// <summary>
        /// Set when the user selects an item or cancels, so the background count loop stops writing
        /// details for a page that is going away.
        /// </summary>
        private bool IsPageClosed;

        private Mode Mode;
        private bool IsForSiteWalk;

        public event EventHandler<BuildingData> BuildingSelected;

        /// <summary>
        /// May be null, in which case every count is 0 and no detail text is shown.
        /// </summary>
        private Func<DrawingHierarchyItem, int> ItemToCount { get; }

        public BuildingSelectionPage(Func<DrawingHierarchyItem, int> itemToCount, BuildingData previousBuilding, Mode mode, bool isForSiteWalk = false) : base(config: new SelectItemPopupPage.Configuration() { IsPullToRefreshEnabled = true })
        {
            Mode = mode;
            ItemToCount = itemToCount;
            SelectedBuilding = previousBuilding;
            IsForSiteWalk = isForSiteWalk;
            this.ItemSelected += OnItemSelected;
            this.Cancelled += OnCancelled;

            SetupItems();

            PulledToRefresh += PullToRefresh;
            // These handlers sit on the shared project cache, so DisposePage must remove them;
            // otherwise the cache keeps referencing this page and refreshing it after it closes.
            ProjectCache.Instance.Bim.CacheChanged += Cache_CacheChanged;
            ProjectCache.Instance.Bim.Failed += Cache_Failed;
        }

        protected override void DisposePage()
        {
            ItemSelected -= OnItemSelected;
            Cancelled -= OnCancelled;
            PulledToRefresh -= PullToRefresh;
            ProjectCache.Instance.Bim.CacheChanged -= Cache_CacheChanged;
            ProjectCache.Instance.Bim.Failed -= Cache_Failed;

            base.DisposePage();
        }

        private void OnCancelled(object sender, EventArgs e)
        {
            IsPageClosed = true;
        }

        private void OnItemSelected(object sender, ListItem item)
        {
            IsPageClosed = true;
            BuildingSelected?.Invoke(this, (BuildingData)item.Data);
        }

        #region data updates
        private void SetupItems()
        {
            if (ProjectCache.Instance.Bim.Buildings == null ||
                    !ProjectCache.Instance.Bim.Buildings.Any())
            {
                // The update runs on a worker thread and reports back through CacheChanged or
                // Failed, so UpdateStatus meanwhile shows the cache's current state.
                Task.Run(() => ProjectCache.Instance.Bim.Update(loadFromCache: false, remote: true));
                UpdateStatus();
            }
            else
            {
                SetData(ProjectCache.Instance.Bim.Buildings);
            }
        }

        private void Cache_Failed(object sender, object o)
        {
            UpdateStatus();
        }

        private void Cache_CacheChanged(object sender, object o)
        {
            SetData(ProjectCache.Instance.Bim.Buildings);
            UpdateStatus();

            // CacheChanged can arrive from the worker thread started in SetupItems, so the refresh
            // spinner is cleared on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsPullToRefreshing = false;
            });
        }

        private void SetData(List<BuildingData> buildings)
        {
            // A null building list becomes an empty list, so the page shows its no-data state
            // instead of failing.
            var items = buildings?.Select(ToListItem)?.ToList() ?? new List<ListItem>();

            ViewModel.SetOrderBy(SortType.NumberMarkup);
            ViewModel.SetCollectionFromList(items);

            // Counts are filled in after the list is already visible. A count of 3 shows "3",
            // while 0 leaves the detail blank. The closed check comes after the count is computed,
            // so a count computed while the page closes is dropped.
            Task.Run(() =>
            {
                foreach (var item in items)
                {
                    var count = 0;
                    if (item.Data is BuildingData building)
                    {
                        count = GetCount(building);
                    }

                    if (IsPageClosed)
                    {
                        break;
                    }

                    item.Detail = count > 0 ? count.ToString() : "";
                }
            }).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void UpdateStatus()
        {
            ViewModel.UpdateNoDataWithDefaultBehaviour(
                ProjectCache.Instance.Bim,
                noDataMessage: L.T("No locations"));
        }

        private ListItem ToListItem(BuildingData item)
        {
            var isEnabled = true;
            var disabledMessage = "";

            // For site walks, buildings without 3D stay listed but cannot be picked, and tapping
            // them shows the message below.
            if (IsForSiteWalk)
            {
                if (!item.Building.Contains3D)
                {
                    isEnabled = false;
                    disabledMessage = "SiteWalks cannot be created on building without 3D";
                }
            }

            // Unnamed entries get a label by construction type, and Checked marks the previously
            // chosen building by matching IDs.
            var listItem = new ListItem
            {
                Name = !string.IsNullOrWhiteSpace(item.Building.Name)
                                  ? item.Building.Name
                                  : item.Building.ConstructionType == BuildingConstructionTypeEnum.Building
                                      ? L.T("Unnamed building")
                                      : L.T("Unnamed area"),
                Checked = SelectedBuilding?.Building.ID == item.Building.ID,
                Data = item,
                Image = item.Building.GetIcon(),
                ImageTintColor = item.Building.GetIconTint(),
                IsEnabled = isEnabled,
                DisabledMessageFunc = () => (
                    T: L.T(disabledMessage),
                    M: ""
                )
            };

            return listItem;
        }

        private int GetCount(BuildingData building)
        {
            if (ItemToCount is null)
            {
                return 0;
            }

            // Only the first drawing hierarchy item is counted, and a missing or empty hierarchy
            // counts as 0.
            if (building.DrawingHierarchy?.Any() != true)
            {
                return 0;
            }

            return ItemToCount(building.DrawingHierarchy.FirstOrDefault());
        }

        private void PullToRefresh(object sender, EventArgs e)
        {
            // Unlike SetupItems, this runs the update on the calling thread. The spinner is
            // cleared only in Cache_CacheChanged.
            ProjectCache.Instance.Bim.Update(loadFromCache: false, remote: true);
        }

        #endregion
    }
}
