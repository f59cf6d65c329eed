/*
 * Lists the saved custom task filters held in the project's task-folder cache as grouped list
 * items: one group per folder, with each filter as a navigable item whose Data is the filter
 * itself. The constructor wires pull-to-refresh and the refresh button to Update, subscribes to
 * the cache's change and status events, and builds the list once from whatever is already cached.
 * A cache change rebuilds the groups and then refreshes the empty-state and footer. A status
 * change only refreshes the empty-state and footer. Both handlers are removed in DisposeViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;
using static Common.ViewModels.ViewModelSearchable<Common.Controls.ListItem>;

namespace Field.ViewModels
{
  public class CustomTaskFiltersViewModel : SelectItemViewModel
  {
    private TaskFolderCache Cache => ProjectCache.Instance.TaskFolder;

    public CustomTaskFiltersViewModel() : base()
    {
      IsPullToRefreshEnabled = true;
      ShowRefreshButton = true;
      PullToRefreshCommand = new Command(PullToRefresh);
      RefreshCommand = new ClickCommand(() => Update());
      Cache.CacheChanged += CacheChanged;
      Cache.StatusChanged += StatusChanged;
      SetupListItems();
    }

    private void SetupListItems()
    {
      IEnumerable<ItemGroup> checklists = Cache.CustomFilterFolders.Select(
        (folder) =>
        {
          IEnumerable<ListItem> items = folder.Filters?.Select(
            (filter) =>
            {
              return new ListItem { Name = filter.Name, Data = filter, Navigate = true };
            });
          // A folder whose Filters is null still appears, as an empty group, instead of failing in
          // the ItemGroup constructor.
          return new ItemGroup(items ?? new List<ListItem>()) { Name = folder.Name };
        }
      );
      SetCollectionFromList(checklists);
    }

    public void Update(bool loadFromCache = false, bool sparse = false)
    {
      // Outboxes are fired with the flag set when pulling to refresh or when a non-sparse update
      // is asked for, so a sparse update started from pull-to-refresh still gets the full flag.
      RegistrationUtilities.FireAllOutboxes(IsPullingToRefresh || !sparse);
      Cache.Update(loadFromCache, true, true);
      // The busy and footer state is refreshed straight away here; the rebuilt list arrives later
      // through CacheChanged.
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
    }

    private void StatusChanged(object sender, bool failed)
    {
      UpdateBusy();
    }

    private void UpdateBusy()
    {
      // Empty-state depends on folders, not filters, so a single folder with no filters still
      // counts as having data.
      bool hasFilters = Cache.CustomFilterFolders.Any();
      NoData = !hasFilters;
      UpdateNoData(Cache, false, L.T("No saved filters"));
      TableFooterText = CalbedexUtil.GetUpdatedText(Cache.Updating, Cache.LastUpdated);
    }

    protected override void DisposeViewModel()
    {
      Cache.CacheChanged -= CacheChanged;
      Cache.StatusChanged -= StatusChanged;
    }
  }
}
