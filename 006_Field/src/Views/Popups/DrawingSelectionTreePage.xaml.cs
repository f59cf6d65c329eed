/*
 * Shows a modal tree of one building's drawing hierarchy and reports the user's pick through the
 * ItemSelected callback. The constructor builds the view model from the incoming selection. It
 * then either makes the toolbar title open a building-choice popup or loads the building straight
 * from the project BIM cache, and it hooks the tree root's DescendantClicked. Choosing another
 * building detaches the old root's handler before the new root is attached. Pull-to-refresh and
 * cache reloads subscribe to CacheChanged and Failed, and whichever handler runs removes both, so
 * each reload is answered once.
 */
using Common.Controls;
using Common.Controls.CarouselView;
using Common.Controls.Tree;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Field.Caching;
using Field.Models;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawingSelectionTreePage : ExtendedContentPage
    {
        /// <summary>
        /// Invoked with a selection for a drawing, for a site's default drawing or level cut, or
        /// for a district level; it may be null, since every call uses ?.Invoke.
        /// </summary>
        public Action<BimSelection> ItemSelected;
        private readonly DrawingSelectionTreeViewModel ViewModel;
        private bool IsDisposed;
        /// <summary>
        /// ScrollToSelectedItem clears this on its first run, so only the first ItemsSource change
        /// after construction scrolls the list.
        /// </summary>
        private bool ScrollToSelectedItemOnStart = true;
        /// <summary>
        /// Kept to pass on to BuildingSelectionPage.
        /// </summary>
        private Mode Mode;


        /// <summary>
        /// itemToCount survives only in ViewRegistrations mode. A sold unit project or a non-empty
        /// zoneName takes the direct-load path instead of the title picker.
        /// </summary>
        public DrawingSelectionTreePage(Action<BimSelection> itemSelected, BimSelection selection, Mode mode, Func<BIMProxy.DrawingHierarchyItem, int> itemToCount = null, string zoneName = null, bool isForSiteWalk = false)
        {
            // If there is only one building we should safe-guard it and choose that one from the start, so it is not possible to choose no building at all.
            if (ProjectCache.Instance.Bim.Buildings?.Count == 1 && selection == null)
            {
                // With exactly one building and no incoming selection, Single returns that
                // building and its BaseID becomes the starting selection.
                selection = BimSelection.From(ProjectCache.Instance.Bim.Buildings.Single().Building.BaseID);
            }

            // Filtering is not supported for zone checklists.
            if (mode != Mode.ViewRegistrations)
            {
                itemToCount = null;
            }

            ItemSelected = itemSelected;
            ViewModel = new DrawingSelectionTreeViewModel(selection, itemToCount, zoneName, isForSiteWalk);
            BindingContext = ViewModel;
            Mode = mode;

            // Named XAML elements such as DrawingTreeView are only set after InitializeComponent,
            // so the toolbar, tree and refresh wiring must follow it.
            InitializeComponent();

            ToolbarItems.Add(ToolbarExtensions.CreateCloseButton(new ClickCommand(() => Navigation.PopModalAsyncFixed()), true, true));

            // We don't want to set the title for sold unit projects or if a zone name is set
            if (!ViewModel.IsSoldUnitProject && string.IsNullOrEmpty(zoneName))
            {
                this.SetToolbarTitleCommand(new ClickCommand(ShowBuildingSelectionPage));
            }
            else
            {
                SetupForBuildingFiltering();
            }

            SetRootAndAttachDescendantClicked();
            DrawingTreeView.PulledToRefresh += PullToRefresh;
        }

        /// <summary>
        /// Being async void, callers cannot await it, so every exception is caught here, shown as
        /// an error status and reported.
        /// </summary>
        public async void SetupForBuildingFiltering()
        {
            try
            {
                // Ensure the configuration is setup properly
                if (ProjectCache.Instance.ProjectConfiguration == null)
                {
                    if (ProjectCache.Instance.ProjectConfiguration == null || !await ProjectCache.Instance.ProjectConfiguration.IsCacheDataReady())
                    {
                        ViewModel.ShowErrorStatus();
                        return;
                    }
                }

                // All returns true for an empty list, so an empty building list also triggers a
                // remote reload.
                if (ProjectCache.Instance.Bim.Buildings == null || ProjectCache.Instance.Bim.Buildings.All(b => b.Building.BaseID != ViewModel.BuildingBaseID))
                {
                    // The wanted building is not in the cache yet, so a reload is requested and
                    // the tree is filled later by Cache_CacheChanged or reported by Cache_Failed,
                    // which are subscribed first so an update that ends at once is not missed.
                    ProjectCache.Instance.Bim.CacheChanged += Cache_CacheChanged;
                    ProjectCache.Instance.Bim.Failed += Cache_Failed;
                    ProjectCache.Instance.Bim.Update(loadFromCache: false, remote: true);
                }
                else
                {
                    TrySetBuilding();
                }
            }
            catch (Exception ex)
            {
                ViewModel.ShowErrorStatus();
                CrashReporting.ReportError(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Go directly to location selection, if there is not selected building and more than one
            if (!ViewModel.IsSoldUnitProject && ViewModel.Building == null)
            {
                ShowBuildingSelectionPage();
            }
        }

        void DrawingTreeView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The pattern match skips null, as raised when the selection is cleared, and any item
            // that is not a tree node.
            if (!(e.SelectedItem is ExtendedTreeNode treeNode))
            {
                return;
            }

            // Expand if it can be expanded and don't select it.
            if (treeNode.IsExpandable)
            {
                treeNode.OnExpand();
            }
            else
            {
                treeNode.OnClicked();
            }
        }

        private void DrawingTreeView_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If the tree is loaded again with search etc, we need to ensure the selected item is in view
            if (e.PropertyName == nameof(DrawingTreeView.ItemsSource))
            {
                // ContinueWith runs on a pool thread, so the scroll is sent back to the main
                // thread. The short delay moves it after the current ItemsSource change has been
                // handled.
                Task.Delay(25).ContinueWith(t => Device.BeginInvokeOnMainThread(ScrollToSelectedItem));
            }
        }

        private void ScrollToSelectedItem()
        {
            // The delayed callback can arrive after DisposePage, so a disposed page does nothing.
            if (!ScrollToSelectedItemOnStart || IsDisposed)
            {
                return;
            }
            ScrollToSelectedItemOnStart = false;

            // Items that are not ExtendedTreeNode count as unselected. With no selected node,
            // nothing scrolls.
            var selectedItem = DrawingTreeView.ItemsSource.GetList().FirstOrDefault(x => (x as ExtendedTreeNode)?.IsSelected ?? false);
            if (selectedItem != null)
            {
                // false turns off the scroll animation.
                DrawingTreeView.ScrollToItem(selectedItem, ScrollToPosition.MakeVisible, false);
            }
        }

        private void TrySetBuilding()
        {
            // A BuildingBaseID of 0 is treated as no building, and the "No locations" status is
            // shown instead of a lookup.
            if (ViewModel.BuildingBaseID == 0)
            {
                ViewModel.ShowErrorStatus(L.T("No locations"));
                return;
            }
            ViewModel.Building = ProjectCache.Instance.Bim.Buildings.First(BuildingData => BuildingData.Building.BaseID == ViewModel.BuildingBaseID);
        }

        private void ShowBuildingSelectionPage()
        {
            // The current Building and ItemToCount are passed on so the popup can mark and count
            // against them.
            var locaitonSelectionPage = new BuildingSelectionPage(ViewModel.ItemToCount, ViewModel.Building, Mode, ViewModel.IsForSiteWalk);
            locaitonSelectionPage.BuildingSelected += OnBuildingSelected;
            locaitonSelectionPage.Cancelled += OnBuildingSelectionCancelled;
            Navigation.PushPopupAsyncFixed(locaitonSelectionPage);
        }

        void DrawingTree_DescendantClicked(object sender, TreeNode treeNode)
        {
            var drawingNode = (ExtendedTreeNode)treeNode;
            // Unfocusing the search bar hides the keyboard before the pick is reported.
            SearchBarView.Unfocus();

            // Selections
            var item = (BIMProxy.DrawingHierarchyItem)drawingNode.DataObject;
            // Checks run in order: a drawing first, then a site with a default drawing or level
            // cut, then a site carrying a level in a Districts building. Any other node reports
            // nothing.
            if (item.Type == BIMProxy.DrawingHierarchyTypeEnum.Drawing)
            {
                ItemSelected?.Invoke(BimSelection.From(item.Drawing));
                return;
            }

            // Clicked a site
            if (item.Type == BIMProxy.DrawingHierarchyTypeEnum.Site && ViewModel.HasDefaultDrawingOrLevelCut(item))
            {
                var site = ViewModel.GetDefaultDrawingOrLevelCut(item);
                ItemSelected?.Invoke(site);
                return;
            }

            // For classic districts, clicking a level as an alternative to a level cut
            if (item.Type == BIMProxy.DrawingHierarchyTypeEnum.Site
                && !string.IsNullOrWhiteSpace(item.LevelExternalID)
                && ViewModel.Building.Building.ConstructionType == BIMProxy.BuildingConstructionTypeEnum.Districts)
            {
                // The level is looked up on the current building by its LevelExternalID.
                ItemSelected?.Invoke(BimSelection.From(
                    ViewModel.Building.Building.BaseID,
                    ViewModel.Building.GetLevel(item.LevelExternalID)));

            }
        }

        private void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
        {
            SearchBarView?.Unfocus();
        }

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change filters the current root. A changed ItemsSource then reaches
            // DrawingTreeView_OnPropertyChanged.
            ViewModel.DrawingTreeRoot.PerformSearch(e.NewTextValue);
        }

        private void OnBuildingSelected(object sender, BuildingData selectedBuilding)
        {
            // Detaching comes before Building is assigned, so it unhooks the root that was current
            // until now. SetRootAndAttachDescendantClicked then hooks the root the view model
            // exposes afterwards.
            DetachDescendantClicked();

            ViewModel.Building = selectedBuilding;
            // Clearing the text shows the new building's tree without the old filter.
            SearchBarView.Text = string.Empty;
            SetRootAndAttachDescendantClicked();

            // sender is the popup that raised the event, so its handlers are removed before it is
            // closed.
            DetachBuildingSelectionPageHandlers((BuildingSelectionPage)sender);
            Navigation.PopPopupAsyncFixed();
        }

        private void OnBuildingSelectionCancelled(object sender, EventArgs e)
        {
            // A cancel only drops the handlers and leaves Building as it was.
            DetachBuildingSelectionPageHandlers((BuildingSelectionPage)sender);
        }

        private void DetachBuildingSelectionPageHandlers(BuildingSelectionPage page)
        {
            page.BuildingSelected -= OnBuildingSelected;
            page.Cancelled -= OnBuildingSelectionCancelled;
        }

        private void DetachDescendantClicked()
        {
            if (ViewModel.DrawingTreeRoot != null)
            {
                ViewModel.DrawingTreeRoot.DescendantClicked -= DrawingTree_DescendantClicked;
            }
        }

        /// <summary>
        /// With a null root nothing changes, and the tree keeps showing its previous Root.
        /// </summary>
        private void SetRootAndAttachDescendantClicked()
        {
            if (ViewModel.DrawingTreeRoot != null)
            {
                ViewModel.DrawingTreeRoot.DescendantClicked += DrawingTree_DescendantClicked;
                DrawingTreeView.Root = ViewModel.DrawingTreeRoot;
            }
        }

        private void PullToRefresh(object sender, EventArgs e)
        {
            // Both handlers are attached before the update starts, so a quick result is not lost.
            ProjectCache.Instance.Bim.CacheChanged += Cache_CacheChanged;
            ProjectCache.Instance.Bim.Failed += Cache_Failed;

            // Task.Run keeps the cache update off the UI thread. Its result arrives through the
            // two events.
            Task.Run(() => ProjectCache.Instance.Bim.Update(false, true));
        }

        private async void Cache_CacheChanged(object sender, EventArgs e)
        {
            // Both subscriptions are removed first, so a later cache change made elsewhere does
            // not run this again.
            ProjectCache.Instance.Bim.CacheChanged -= Cache_CacheChanged;
            ProjectCache.Instance.Bim.Failed -= Cache_Failed;
            DetachDescendantClicked();

            if (!ViewModel.IsSoldUnitProject && ViewModel.Building != null)
            {
                // A building already shown is fetched again by BaseID, so the view model holds the
                // reloaded data.
                ViewModel.Building = ProjectCache.Instance.Bim.GetBuildingData(ViewModel.Building.Building.BaseID);
            }
            else
            {
                TrySetBuilding();
            }

            // A null root is skipped here and again when attaching, so the old tree stays.
            if (!string.IsNullOrWhiteSpace(SearchBarView.Text) && ViewModel.DrawingTreeRoot != null)
            {
                // re-search as the tree has been reloaded
                await ViewModel.DrawingTreeRoot.PerformSearch(SearchBarView.Text);
            }

            SetRootAndAttachDescendantClicked();
            // The event can come from the worker thread started by PullToRefresh, so IsRefreshing
            // is reset on the main thread.
            Device.BeginInvokeOnMainThread(() => DrawingTreeView.IsRefreshing = false);
        }

        private void Cache_Failed(object sender, EventArgs e)
        {
            ProjectCache.Instance.Bim.CacheChanged -= Cache_CacheChanged;
            ProjectCache.Instance.Bim.Failed -= Cache_Failed;

            Device.BeginInvokeOnMainThread(() =>
            {
                DrawingTreeView.IsRefreshing = false;
                // Only sold unit projects show an error status. Others keep the tree they already
                // display.
                if (ViewModel.IsSoldUnitProject)
                {
                    ViewModel.ShowErrorStatus();
                }
            });
        }

        protected override void DisposePage()
        {
            // The flag stops any pending delayed scroll from touching the list.
            IsDisposed = true;
            DrawingTreeView.PulledToRefresh -= PullToRefresh;
        }
    }
}
