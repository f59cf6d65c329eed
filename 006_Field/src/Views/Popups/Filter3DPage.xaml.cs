/*
 * Presents a popup for choosing 3D filters, with a tree of saved filter groups under a Properties
 * entry and a form section listing property filters. The view model is created in the constructor,
 * and the page waits for its DataIsReady event before Setup builds the tree and form and the
 * search bar is enabled. Each tree click updates the view model's CurrentBaseFilterID (one choice)
 * or CurrentFilterIDs (work-package filters, many choices). It then asks the view model to update
 * visibility and recomputes the per-node counts and the work-package group check marks. Closing
 * through the back button or the view model's Closed event raises Closed with a Filter3DResult
 * when applying, or null otherwise. DisposePage detaches the handlers attached in the constructor
 * and in GetFilterRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.BimEngine;
using static Common.BimEngine.Loader;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Controls.Tree;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Field.ViewModels.Popups;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Filter3DPage : ExtendedPopupPage
    {
        /// <summary>
        /// Carries null when the popup is left without applying, and the view model's result when
        /// applying.
        /// </summary>
        public event EventHandler<Filter3DResult> Closed;
        private readonly Filter3DViewModel ViewModel;
        /// <summary>
        /// Leaf holding the base filter's check mark, kept so that picking another base filter can
        /// untick it and only one stays selected.
        /// </summary>
        private ExtendedTreeNode PreviouslySelectedNode;
        private ExtendedTreeNode TreeRoot;
        /// <summary>
        /// Top-level work-package group node, set while GetNode builds the tree; if none is built
        /// it stays null, so RecursiveUpdateWorkPackageSelectedMarks does nothing and ClearFilters
        /// receives false.
        /// </summary>
        private ExtendedTreeNode WorkPackageNode;
        /// <summary>
        /// Keys stored as a section UID or as a node's DataObject, so the click and count code can
        /// tell special entries apart from filter data.
        /// </summary>
        private const string PROPERTYFILTERSECTION = "PROPERTYFILTERSECTION";
        private const string CLEARALLWORKPACKAGES = "CLEARALLWORKPACKAGES";
        private const string PROPERTIESNODE = "PROPERTIESNODE";
        private const string HIDDENELEMENTSNODE = "HIDDENELEMENTSNODE";

        public Filter3DPage(LoadedModelData freeModelData, List<Property3DFilter> propertyFilters, int currentBaseFilterID, List<int> currentFilterIDs)
        {
            // The view model gets the current choices, which the tree reads later to set each
            // leaf's initial check mark.
            ViewModel = new Filter3DViewModel(freeModelData, propertyFilters, currentBaseFilterID, currentFilterIDs);
            BindingContext = ViewModel;
            InitializeComponent();

            ViewModel.PropertyFiltersChanged += ViewModel_PropertyFiltersChanged;
            ViewModel.AllFiltersCleared += ViewModel_AllFiltersCleared;
            ViewModel.WorkPackageFiltersCleared += ViewModel_WorkPackageFiltersCleared;
            ViewModel.Closed += ViewModel_Closed;
            ViewModel.SwitchedView += ViewModel_SwitchedView;
            ViewModel.DataIsReady += ViewModel_DataIsReady;

            // TreeRoot is still null here, so the search stays off until ViewModel_DataIsReady has
            // run Setup.
            SearchBar.IsEnabled = false;
            // A tap outside the popup does not dismiss it.
            CloseWhenBackgroundIsClicked = false;
        }

        private void Setup()
        {
            var propertyFilters = GetPropertyFilterSection();
            // TreeRoot is assigned before the main-thread hop, so the count and mark updates below
            // already work on the built nodes even if the controls are set later.
            TreeRoot = GetFilterRoot();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                TreeView.Root = TreeRoot;
                FormView.Items = new[] { propertyFilters };
            });

            UpdateTreeNodeDetails();
            RecursiveUpdateWorkPackageSelectedMarks();
        }

        public FormSection GetPropertyFilterSection()
        {
            var section = new FormSection
            {
                UID = PROPERTYFILTERSECTION,
            };

            section.Children.AddRange(GetPropertyFilterEntries());
            section.Title = L.T("Filter");
            return section;
        }

        /// <summary>
        /// Each property filter becomes a row: tapping shows its full text and the detail button
        /// deletes just that filter, captured by the closure. The parameterless
        /// DeletePropertyFilter call behind "Remove all" is added only when at least one row
        /// exists.
        /// </summary>
        public List<FormEntry> GetPropertyFilterEntries()
        {
            var entries = new List<FormEntry>();

            //Add all property filters 
            entries.AddRange(ViewModel.PropertyFilters.Select(filter =>
            {
                var entry = new NavigateFormEntry
                {
                    CellAccessory = AccessoryType.DisclosureButton,
                    Label = filter.PrettyDescription,
                    Clicked = new Action(() => ShowFullFilterText(filter.PrettyDescription)),
                    DetailClicked = () => { ViewModel.DeletePropertyFilter(filter); }
                };

                return entry;
            }));

            // Only add the "remove all" button in case there are any items in the list
            if (entries.Any())
            {
                //Add button for clear property filters
                entries.Add(new ButtonFormEntry
                {
                    CellAccessory = AccessoryType.None,
                    TextColor = Color.Red,
                    Value = L.T("Remove all"),
                    Clicked = new Action(() => { ViewModel.DeletePropertyFilter(); }),
                });
            }

            return entries;
        }

        /// <summary>
        /// Shows the whole description in an alert, for text too long for the row label.
        /// </summary>
        async void ShowFullFilterText(string filterText)
        {
            await DisplayAlert(null, filterText, L.T("OK"));
        }


        /// <summary>
        /// The Properties node always comes first, followed by one node per saved group that is not
        /// empty, in SavedFilters order.
        /// </summary>
        public ExtendedTreeNode GetFilterRoot()
        {
            var root = new ExtendedTreeNode
            {
                IsExpanded = true,
            };

            var properties = new ExtendedTreeNode
            {
                Title = L.T("Properties"),
                IsSelectable = true,
                DataObject = PROPERTIESNODE,
                Accessory = AccessoryType.DisclosureIndicator
            };

            root.AddChildren(new List<TreeNode>
            {
                properties
            });

            var hideNodeList = ViewModel.SavedFilters.Where(f => !f.IsEmpty).Select(f => GetNode(f, true)).ToList();
            root.AddChildren(hideNodeList);

            // Subscribing once on the root catches clicks on every node below it; DisposePage
            // removes this handler.
            root.DescendantClicked += TreeView_DescendantClicked;

            return root;
        }

        /// <summary>
        /// Builds a group node, then recursively its child groups (never as top-most), then one
        /// leaf per filter. Null Children or Filters count as empty.
        /// </summary>
        private TreeNode GetNode(ElementFilterGroup filterGroup, bool isTopMostNode = false)
        {
            var buttonText = GetRightButtonText(filterGroup, isTopMostNode);
            var node = new ExtendedTreeNode
            {
                Title = filterGroup.Name,
                IconFileName = GetIconName(filterGroup, isTopMostNode),
                TintColor = GetTint(filterGroup),
                RightButtonText = buttonText,
                IsSelectable = !string.IsNullOrWhiteSpace(buttonText),
                DataObject = filterGroup,
            };

            // Only a top-level work-package group becomes WorkPackageNode; if several exist, the
            // last one built wins.
            if (filterGroup.Type == EntityFilterGroupType.WorkPackage && isTopMostNode)
            {
                WorkPackageNode = node;
            }

            foreach (var filter in filterGroup.Children ?? new List<ElementFilterGroup>())
            {
                node.AddChild(GetNode(filter));
            }

            foreach (var filter in filterGroup.Filters ?? new List<ElementFilter3D>())
            {
                var childNode = new ExtendedTreeNode
                {
                    Title = filter.Name,
                    IsSelectable = true,
                    DataObject = filter,
                    IconFileName = "FilterSelected.png",
                    TintColor = CalbedexColors.Gray,
                    IsSelected = filter.Type == EntityFilterGroupType.WorkPackage
                        ? ViewModel.CurrentFilterIDs.Contains(filter.ID)
                        : ViewModel.CurrentBaseFilterID == filter.ID
                };

                // Remembered so a later pick can untick it; if several leaves share the ID, the
                // last one built is kept.
                if (ViewModel.CurrentBaseFilterID == filter.ID)
                {
                    PreviouslySelectedNode = childNode;
                }

                node.AddChild(childNode);
            }

            return node;
        }

        /// <summary>
        /// Top-level groups get no icon, published-files groups their own icon, and every other
        /// group a folder.
        /// </summary>
        private static string GetIconName(ElementFilterGroup filter, bool isTopMostNode)
        {
            if (isTopMostNode)
            {
                return null;
            }

            if (filter.Type == EntityFilterGroupType.PublishedFiles)
            {
                return "FileStorePublishedFiles.png";
            }

            return "FolderSelected.png";
        }

        private static Color GetTint(ElementFilterGroup filter)
        {
            if (filter.Type == EntityFilterGroupType.PublishedFiles)
            {
                return CalbedexColors.Gray;
            }

            return Color.Transparent;
        }

        /// <summary>
        /// Example: a nested WorkPackage group returns "All", while the same group at the top level
        /// returns null and is therefore not selectable.
        /// </summary>
        private static string GetRightButtonText(ElementFilterGroup filter, bool isTopMostNode)
        {
            if (!(filter.Type == EntityFilterGroupType.WorkPackage
                  || filter.Type == EntityFilterGroupType.PublishedFiles) || isTopMostNode)
            {
                return null;
            }

            return L.T("All");
        }

        /// <summary>
        /// Handles clicks on three kinds of node: filter leaves, string-keyed special nodes and
        /// group "All" buttons. After any of them, visibility, counts and group marks are
        /// refreshed.
        /// </summary>
        private void TreeView_DescendantClicked(object sender, TreeNode treeNode)
        {
            var node = treeNode as ExtendedTreeNode;

            if (node?.DataObject is ElementFilter3D filter)
            {
                if (filter.Type == EntityFilterGroupType.WorkPackage)
                {
                    // Work-package leaves toggle on their own, so any number can be active at
                    // once.
                    if (ViewModel.CurrentFilterIDs.Contains(filter.ID))
                    {
                        ViewModel.CurrentFilterIDs.Remove(filter.ID);
                        node.IsSelected = false;
                    }
                    else
                    {
                        ViewModel.CurrentFilterIDs.Add(filter.ID);
                        node.IsSelected = true;
                    }
                }
                else
                {
                    // Clicking the active base filter again turns it off by setting the ID to 0.
                    // Otherwise the new leaf is ticked and the previous one unticked.
                    if (filter.ID == ViewModel.CurrentBaseFilterID)
                    {
                        ViewModel.CurrentBaseFilterID = 0;
                        node.IsSelected = false;
                        PreviouslySelectedNode = null;
                    }
                    else
                    {
                        ViewModel.CurrentBaseFilterID = filter.ID;
                        node.IsSelected = true;

                        if (PreviouslySelectedNode != null)
                        {
                            PreviouslySelectedNode.IsSelected = false;
                        }

                        PreviouslySelectedNode = node;
                    }
                }
            }
            else
            {
                if (node?.DataObject is string str)
                {
                    if (str == CLEARALLWORKPACKAGES)
                    {
                        ViewModel.CurrentFilterIDs.Clear();
                        node.ForEach(n => n.IsSelected = false);

                        PreviouslySelectedNode = null;
                    }
                    else if (str == PROPERTIESNODE)
                    {
                        // Opens the list of existing property filters, or goes straight to search
                        // when there are none to list.
                        ViewModel.SwitchView(ViewModel.PropertyFilters.Any()
                            ? Filter3DViewModel.FilterViewMode.Property
                            : Filter3DViewModel.FilterViewMode.PropertySearch);

                    }
                    else if (str == HIDDENELEMENTSNODE)
                    {
                        ViewModel.SwitchView(Filter3DViewModel.FilterViewMode.HiddenElements);
                    }
                }
                else if (node?.DataObject is ElementFilterGroup)
                {
                    // An "All" click flips every filter leaf under the group to the opposite of
                    // the group's current mark. Example: CurrentFilterIDs [3] with group leaves 3
                    // and 5 gives [3,3,5], which Distinct reduces to [3,5]; clicking again removes
                    // both 3 and 5.
                    var isCurrentlySelected = node.IsSelected;
                    var childrenFilterIDs = new List<int>();
                    node.ForEach(n =>
                    {
                        // Nested group nodes are skipped; their marks come from
                        // RecursiveUpdateWorkPackageSelectedMarks afterwards.
                        if (!(n.DataObject is ElementFilter3D)) return;

                        childrenFilterIDs.Add((n.DataObject as ElementFilter3D).ID);
                        n.IsSelected = !isCurrentlySelected;
                    });

                    if (isCurrentlySelected)
                    {
                        ViewModel.CurrentFilterIDs.RemoveAll(id => childrenFilterIDs.Contains(id));
                    }
                    else
                    {
                        var list = ViewModel.CurrentFilterIDs.ToList();
                        list.AddRange(childrenFilterIDs);
                        ViewModel.CurrentFilterIDs = list.Distinct().ToList();
                    }
                }
            }

            // Group marks are recomputed after the counts, which count only ElementFilter3D
            // leaves, so the order does not change the counts.
            ViewModel.UpdateVisibility();
            UpdateTreeNodeDetails();
            RecursiveUpdateWorkPackageSelectedMarks();
        }

        private void UpdateTreeNodeDetails()
        {
            RecursiveUpdateTreeNodeDetails(TreeRoot);
        }

        /// <summary>
        /// Returns the number of ticked filter leaves under treeNode and writes it as Detail on
        /// non-leaf nodes, blank when zero. Example: a group with one ticked leaf and a subgroup
        /// with one ticked leaf shows "1" on the subgroup and "2" on the group.
        /// </summary>
        private int RecursiveUpdateTreeNodeDetails(ExtendedTreeNode treeNode)
        {
            if (treeNode == null)
            {
                return 0;
            }

            // The Properties node shows the number of property filters instead and adds nothing to
            // its parent's count.
            if (treeNode.DataObject is string str && str == PROPERTIESNODE)
            {
                treeNode.Detail = ViewModel.PropertyFilters.Any() ? ViewModel.PropertyFilters.Count.ToString() : "";

                return 0;
            }

            var selectedCount = treeNode.IsSelected && treeNode.DataObject is ElementFilter3D ? 1 : 0;

            foreach (var child in treeNode.Children ?? new List<TreeNode>())
            {
                // A child that is not an ExtendedTreeNode becomes null and counts as 0.
                var childNode = child as ExtendedTreeNode;

                selectedCount += RecursiveUpdateTreeNodeDetails(childNode);
            }

            if (!treeNode.IsLeaf)
            {
                treeNode.Detail = selectedCount > 0 ? selectedCount.ToString() : "";
            }

            return selectedCount;
        }

        /// <summary>
        /// Called with no argument, this starts at WorkPackageNode but leaves that top node's own
        /// mark untouched, because the mark update requires node to be non-null.
        /// </summary>
        private int RecursiveUpdateWorkPackageSelectedMarks(ExtendedTreeNode node = null)
        {
            var currentNode = node ?? WorkPackageNode;
            if (currentNode == null)
            {
                return 0;
            }

            var selectedCount = currentNode.IsSelected && currentNode.DataObject is ElementFilter3D ? 1 : 0;

            foreach (var child in currentNode.Children ?? new List<TreeNode>())
            {
                var childNode = child as ExtendedTreeNode;

                selectedCount += RecursiveUpdateWorkPackageSelectedMarks(childNode);
            }

            // Only nodes with children get a mark. A group is ticked only when its ticked leaves
            // equal the count from ElementFilterGroup.Flatten. Example: 2 of 3 gives unticked, 3
            // of 3 gives ticked.
            if (node != null && node.Children != null && node.Children.Any())
            {
                if (selectedCount == 0)
                {
                    node.IsSelected = false;
                    return selectedCount;
                }

                // Check if all children are proper children and not just this node, then update the selected state based on that:
                var numberOfChildren = ElementFilterGroup.Flatten(node.DataObject as ElementFilterGroup).Count;
                node.IsSelected = numberOfChildren == selectedCount;
            }

            return selectedCount;
        }

        /// <summary>
        /// Unticks every node and forgets the base leaf. Detail counts are refreshed by
        /// ClearFilterButton_OnButtonClicked when ClearFilters reports success.
        /// </summary>
        private void ViewModel_AllFiltersCleared(object sender, EventArgs e)
        {
            TreeRoot.ForEach(node =>
            {
                node.IsSelected = false;
            });

            PreviouslySelectedNode = null;
        }

        /// <summary>
        /// Unticks only the work-package subtree, leaving the base filter leaf as it is.
        /// </summary>
        private void ViewModel_WorkPackageFiltersCleared(object sender, EventArgs e)
        {
            WorkPackageNode.ForEach(node =>
            {
                node.IsSelected = false;
            });
        }

        /// <summary>
        /// The rows are rebuilt rather than patched, since each row's actions capture a specific
        /// filter object.
        /// </summary>
        private void ViewModel_PropertyFiltersChanged(object sender, EventArgs e)
        {
            FormView.ClearSectionEntries(PROPERTYFILTERSECTION);
            FormView.AddEntries(PROPERTYFILTERSECTION, GetPropertyFilterEntries());
            FormView.NotifyItemsChanged();
        }

        private void SearchBar_OnFocused(object sender, FocusEventArgs e)
        {
            // The second check runs after any switch made by the first, so focusing from the
            // property list both switches to search and fills the list.
            if(ViewModel.IsPropertyMode) ViewModel.SwitchView(Filter3DViewModel.FilterViewMode.PropertySearch);

            if(ViewModel.IsPropertySearchMode) ViewModel.UpdatePropertySearchList();
        }

        protected override bool OnBackButtonPressed()
        {
            // Back is reported as not applied, so Closed receives null.
            OnClosed(false);

            return base.OnBackButtonPressed();
        }

        private void ViewModel_Closed(object sender, bool apply)
        {
            // Listeners receive the result before the popup is removed.
            OnClosed(apply);
            Navigation.PopPopupAsyncFixed();
        }

        private void OnClosed(bool apply)
        {
            Filter3DResult filter3DResult = null;

            if (apply)
            {
                filter3DResult = ViewModel.GetFilter3DResult();
            }

            Closed?.Invoke(this, filter3DResult);
        }

        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // In filter mode the text searches the tree; in property search it goes to the view
            // model; in other modes it is ignored.
            if (ViewModel.IsFilterMode)
            {
                TreeRoot.PerformSearch(e.NewTextValue);
            }
            else if(ViewModel.IsPropertySearchMode)
            {
                ViewModel.SearchBarTextChanged(e.NewTextValue);
            }
        }

        private void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
        {
            SearchBar.Unfocus();
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting Text can itself raise SearchBar_OnTextChanged with the chosen value.
            SearchBar.Text = ViewModel.ListViewItemSelected(e.SelectedItem as Filter3DListItem);

            SearchBar.Unfocus();
        }

        private void ViewModel_SwitchedView(object sender, EventArgs e)
        {
            SearchBar.Text = "";
            if (ViewModel.IsPropertyMode) SearchBar.Unfocus();
            // Counts are refreshed when returning to the tree, since property filters may have
            // changed in the other view.
            if (ViewModel.IsFilterMode) UpdateTreeNodeDetails();
        }

        private void TreeView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is ExtendedTreeNode node)) return;

            // Expandable rows only expand; other rows are forwarded as clicks.
            if (node.IsExpandable)
            {
                node.OnExpand();
            }
            else
            {
                node.OnClicked();
            }
        }

        private async void ClearFilterButton_OnButtonClicked(object sender, EventArgs e)
        {
            // The flag tells ClearFilters whether a work-package group exists; counts are only
            // refreshed when it returns true.
            if (await ViewModel.ClearFilters(WorkPackageNode != null))
            {
                UpdateTreeNodeDetails();
            }
        }

        private void ViewModel_DataIsReady(object sender, EventArgs e)
        {
            // Setup runs first so TreeRoot exists before search can reach it.
            Setup();
            SearchBar.IsEnabled = true;
        }

        protected override void DisposePage()
        {
            // TreeRoot is null when DataIsReady never fired, so there may be no tree subscription
            // to remove.
            if (TreeRoot != null)
            {
                TreeRoot.DescendantClicked -= TreeView_DescendantClicked;
            }

            ViewModel.PropertyFiltersChanged -= ViewModel_PropertyFiltersChanged;
            ViewModel.AllFiltersCleared -= ViewModel_AllFiltersCleared;
            ViewModel.WorkPackageFiltersCleared -= ViewModel_WorkPackageFiltersCleared;
            ViewModel.Closed -= ViewModel_Closed;
            ViewModel.SwitchedView -= ViewModel_SwitchedView;
            ViewModel.DataIsReady -= ViewModel_DataIsReady;

            base.DisposePage();
        }
    }
}
