/*
 * Builds the selectable location tree for one building's drawing hierarchy, optionally narrowed to
 * a single zone or checked against site-walk rules. Assigning Building does the work: under a lock
 * it rebuilds the tree from the first hierarchy entry, resetting and incrementing a shared node
 * counter as nodes are made, then derives the empty-state text from that counter. Each rebuild
 * also starts a background walk that asks ItemToCount for per-item numbers and writes them into
 * node details. The walk gives up as soon as the view model is disposed or the building has
 * changed.
 */
using BIMProxy;
using Common.Controls.Tree;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Models;
using Field.Utilities;
using Field.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    public sealed class DrawingSelectionTreeViewModel : ViewModelBase
    {
        /// <summary>
        /// Guards _Building; the setter holds it for the whole rebuild, so a reader on another
        /// thread, such as the background count, waits until the new tree is complete. The setter's
        /// own reads re-enter the lock, which Monitor allows on the same thread.
        /// </summary>
        private object BuildingLock = new object();
        /// <summary>
        /// Reset at the start of each tree build and incremented once per node created, including
        /// nodes later filtered out; UpdateStatus treats zero as "no drawings".
        /// </summary>
        private int DrawingHierarchyItemCounter;
        private BuildingData _Building;
        private ExtendedTreeNode _DrawingTreeRoot;

        public readonly BimSelection PreviousBimSelection;
        /// <summary>
        /// Returns the number shown beside an item; when null every count is 0 and all details stay
        /// empty.
        /// </summary>
        public readonly Func<DrawingHierarchyItem, int> ItemToCount;

        public BuildingData Building
        {
            get
            {
                lock (BuildingLock)
                {
                    return _Building;
                }
            }
            set
            {
                lock (BuildingLock)
                {
                    _Building = value;
                    if (Building != null)
                    {
                        PageTitle = Building.Building.Name;
                        // Only the first hierarchy entry is used as the building root, and First
                        // throws if DrawingHierarchy is empty.
                        DrawingTreeRoot = GetDrawingTreeRoot(Building.DrawingHierarchy.First());
                    }
                    else
                    {
                        PageTitle = L.T("Select location");
                        DrawingTreeRoot = null;
                    }
                    // Must run after the rebuild because it reads the counter that the rebuild
                    // just set.
                    UpdateStatus();
                }
            }
        }

        public ExtendedTreeNode DrawingTreeRoot
        {
            get => _DrawingTreeRoot;
            set
            {
                _DrawingTreeRoot = value;
                OnPropertyChanged(nameof(DrawingTreeRoot));
            }
        }

        public bool IsSoldUnitProject => Caching.UserCache.Instance.ProjectItemCache.CurrentProject.IsSoldUnitProject;
        public string ZoneName { get; set; } = null;
        public bool IsForSiteWalk { get; set; } = false;
        /// <summary>
        /// Looks up the first configured zone with this name; yields 0 when there is no zone name,
        /// no zone list or no match.
        /// </summary>
        public int BuildingBaseID => ZoneName == null ? 0 : ProjectCache.Instance.ProjectConfiguration.GetAllZones()?.FirstOrDefault(z => z.Name == ZoneName)?.BuildingBaseID ?? 0;

        public DrawingSelectionTreeViewModel(BimSelection selection, Func<DrawingHierarchyItem, int> itemToCount = null, string zoneName = null, bool isForSiteWalk = false)
        {
            IsForSiteWalk = isForSiteWalk;
            PreviousBimSelection = selection;
            ItemToCount = itemToCount;
            // ZoneName is set before Building, so the first tree build in the constructor already
            // applies the zone filter.
            ZoneName = IsSoldUnitProject ? ProjectCache.Instance.ProjectConfiguration.SoldUnitZoneName : zoneName;
            // With no previous selection Building stays null, so the title becomes "Select
            // location" and no tree is built.
            Building = selection != null ? ProjectCache.Instance.Bim.GetBuildingData(selection.BuildingBaseID) : null;
        }

        private ExtendedTreeNode GetDrawingTreeRoot(DrawingHierarchyItem building)
        {
            // Node IDs restart at 1 for each build because GetDrawingTreeNode pre-increments this
            // counter.
            DrawingHierarchyItemCounter = 0;
            var root = new ExtendedTreeNode { IsExpanded = true };

            if (!string.IsNullOrEmpty(ZoneName))
            {
                GetZoneTreeRoot(building, root, IsSoldUnitProject);
            }
            else
            {
                // Sorts the hierarchy item's own child list in place, so the cached building data
                // keeps this order.
                building.Children?.Sort(DrawingUtilities.CompareDrawingHierarchyItems);
                building.Children?.ForEach(x => root.AddChild(GetDrawingTreeNode(x)));
            }

            // The count runs on the thread pool and is not awaited; only faults are passed to
            // crash reporting. Passing the building ID lets RecursiveCount stop if Building is
            // replaced before it finishes.
            Task.Run(() => RecursiveCount(root, building.BuildingBaseID)).ContinueWith(CrashReporting.ReportError, TaskContinuationOptions.OnlyOnFaulted);
            return root;
        }

        /// <summary>
        /// With filterLevels, only the zone's levels and unplaced drawings are shown and other
        /// drawings are hidden. Without it, every top-level item is shown and those outside the
        /// zone are disabled.
        /// </summary>
        private void GetZoneTreeRoot(DrawingHierarchyItem building, ExtendedTreeNode root, bool filterLevels)
        {
            var zones = ProjectCache.Instance.ProjectConfiguration.GetAllZones()?.Where(z => z.Name == ZoneName).ToList();
            if (zones != null && zones.Any())
            {
                var zoneLevelExternalIDs = zones.Select(z => z.LevelExternalID).ToList();
                var zoneDrawingExternalIDs = zones.Select(z => z.DrawingExternalID).ToList();
                if (filterLevels)
                {
                    var list = new List<DrawingHierarchyItem>();
                    // Groups zone drawing IDs by level. For zones (L1,D1), (L1,D2) and ("",D3),
                    // the L1 group adds the building's level L1. The empty-key group adds
                    // top-level drawing D3, since an empty level ID marks a drawing not placed on
                    // a level.
                    foreach (var drawingsInLevelGrouping in zones.GroupBy(zone => zone.LevelExternalID, zone => zone.DrawingExternalID).ToList())
                    {
                        if (drawingsInLevelGrouping.Key != string.Empty)
                        {
                            var zoneLevelExternalID = drawingsInLevelGrouping.Key;
                            var item = building.Children?.FirstOrDefault(hierarchyItem => hierarchyItem.Type == DrawingHierarchyTypeEnum.Level && zoneLevelExternalID == hierarchyItem.LevelExternalID);
                            if (item != null)
                            {
                                list.Add(item);
                            }
                        }
                        else
                        {
                            var unplacedDrawingExternalIDs = drawingsInLevelGrouping.ToList();
                            var unplacedDrawings = building.Children?.Where(hierarchyItem => hierarchyItem.Type == DrawingHierarchyTypeEnum.Drawing && unplacedDrawingExternalIDs.Contains(hierarchyItem.Drawing?.ExternalID)).ToList();
                            if (unplacedDrawings != null)
                            {
                                list.AddRange(unplacedDrawings);
                            }
                        }
                    }
                    list.Sort(DrawingUtilities.CompareDrawingHierarchyItems);
                    // Passing the zone drawing IDs as the visible list removes non-zone drawings
                    // and emptied folders inside the chosen levels.
                    root.AddChildren(list.Select(x => GetDrawingTreeNode(x, visibleDrawingExternalIDs: zoneDrawingExternalIDs)).ToList());
                }
                else
                {
                    building.Children?.ForEach(x =>
                    {
                        var isLevelCutGuid = HasLevelCut(x);
                        // For a level-cut item no drawing list is passed, so its descendants are
                        // not disabled by drawing ID; only the top node's enabled state is decided
                        // below.
                        var enabledDrawingGuids = isLevelCutGuid ? null : zoneDrawingExternalIDs;

                        var treeNode = (ExtendedTreeNode)GetDrawingTreeNode(x, enabledDrawingGuids);

                        // Enabled when the item's level ID is one of the zone levels, or its
                        // drawing ID is one of the zone drawings.
                        var shouldBeEnabled = (!string.IsNullOrWhiteSpace(x.LevelExternalID) && zoneLevelExternalIDs.Contains(x.LevelExternalID)) ||
                                              zoneDrawingExternalIDs.Contains(x.Drawing?.ExternalID);
                        treeNode.IsEnabled = shouldBeEnabled;
                        if (!shouldBeEnabled)
                            treeNode.DescendantIncluded = false;
                        // The "Show" button survives only on enabled items that have a level cut.
                        if (!isLevelCutGuid || !shouldBeEnabled)
                            treeNode.RightButtonText = null;
                        treeNode.DisabledMessageFunc = _ => (L.T("The drawing cannot be selected"), string.Format(L.T(@"You can only create registrations on the zone ""{0}"""), ZoneName));

                        root.AddChild(treeNode);
                    });
                }
            }
        }

        /// <summary>
        /// Builds one node and its subtree recursively, passing the same enable and visibility
        /// lists down to every level.
        /// </summary>
        private TreeNode GetDrawingTreeNode(DrawingHierarchyItem item, List<string> enabledDrawingExternalIDs = null, List<string> visibleDrawingExternalIDs = null)
        {
            //Workaround, to ensure comparison in the right way, in case of drawings/levels without ID's.
            bool selected = PreviousBimSelection?.BimDrawing?.PrefixedID != null && BimDrawing.GetPrefixedID(item) == PreviousBimSelection?.BimDrawing?.PrefixedID;

            // A level without an external ID is selectable only through a default drawing or a
            // level cut.
            bool hasValidId = item.Type == DrawingHierarchyTypeEnum.Drawing || item.Type == DrawingHierarchyTypeEnum.DesignObject ||
                              item.Type == DrawingHierarchyTypeEnum.Level && !string.IsNullOrEmpty(item.LevelExternalID);

            bool hasDefaultDrawingOrLevelCut = item.Type == DrawingHierarchyTypeEnum.Level && HasDefaultDrawingOrLevelCut(item);

            var (icon, color) = GetIcon(item);

            var node = new ExtendedTreeNode
            {
                ID = ++DrawingHierarchyItemCounter,
                Title = string.IsNullOrEmpty(item.Label) ? L.T("Unnamed") : item.Label,
                IsSelectable = hasValidId || hasDefaultDrawingOrLevelCut,
                DataObject = item,
                IsSelected = selected,
                IconFileName = icon,
                TintColor = color,
                RightButtonText = hasDefaultDrawingOrLevelCut ? L.T("Show") : null,
            };

            //If we are enabling drawings, set the one that should be enabled
            if (enabledDrawingExternalIDs != null)
            {
                //Enabled if the zone drawing
                node.IsEnabled = enabledDrawingExternalIDs.Contains(item.Drawing?.ExternalID);
                // In zone mode this check replaces the site-walk check, since the two branches are
                // exclusive.
                node.DisabledMessageFunc = treeNode => (L.T("The drawing cannot be selected"), string.Format(L.T(@"You can only create registrations on the zone ""{0}"""), ZoneName));
            }
            else if (IsForSiteWalk && !SiteWalkLocationUtilities.ValidTreeNodeForSiteWalk(Building, item, HasLevelCut(item), out var message))
            {
                // The validator's message is passed through translation and shown as the disabled
                // title, with an empty body.
                node.IsEnabled = false;
                node.DisabledMessageFunc = treeNode => (L.T(message), "");
            }

            if (item.Children != null)
            {
                foreach (var child in item.Children)
                {
                    var childNode = GetDrawingTreeNode(child, enabledDrawingExternalIDs, visibleDrawingExternalIDs);
                    // Filtering happens after the child's subtree is built, so the counter also
                    // counts nodes that are then dropped. Only drawings on the visible list, and
                    // folders that still hold children, are kept here.
                    if (visibleDrawingExternalIDs != null)
                    {
                        // Under filtering, only folders and listed drawings are kept; Level and
                        // DesignObject children are always dropped, and a folder left with no kept
                        // children is dropped too.
                        var visibleDrawing = child.Type == DrawingHierarchyTypeEnum.Folder || (visibleDrawingExternalIDs.Contains(child.Drawing?.ExternalID) && child.Type == DrawingHierarchyTypeEnum.Drawing);
                        var noVisibleChildren = !childNode.Children.Any() && child.Type == DrawingHierarchyTypeEnum.Folder;

                        if (!visibleDrawing || noVisibleChildren)
                            continue;
                    }

                    node.AddChild(childNode);
                }
            }

            // Expands a node when any child is selected or expanded, so the path to the previous
            // selection opens. This relies on every child being an ExtendedTreeNode.
            node.IsExpanded = node.Children?.Any(x => ((ExtendedTreeNode)x).IsSelected || x.IsExpanded) == true;

            return node;
        }

        /// <summary>
        /// Levels and folders get untinted icons; drawings and every other type fall through to the
        /// gray drawing icon.
        /// </summary>
        private static (string, Color) GetIcon(DrawingHierarchyItem item)
        {
            switch (item.Type)
            {
                case DrawingHierarchyTypeEnum.Level:
                    return ("StackSelected.png", Color.Transparent);

                case DrawingHierarchyTypeEnum.Folder:
                    return ("FolderSelected.png", Color.Transparent);
            }
            return ("Drawing.png", CalbedexColors.Gray);
        }

        /// <summary>
        /// Returns a node's count and writes each child's count into that child's Detail. A folder
        /// with drawings counting 2 and 3 returns 5. A level with the same children returns its own
        /// ItemToCount value, while its children still show 2 and 3.
        /// </summary>
        private int RecursiveCount(ExtendedTreeNode node, int buildingBaseID)
        {
            // Returns 0 without touching the tree once disposed, or when Building now belongs to a
            // different building than the one this walk started for.
            if (IsDisposed || node == null || buildingBaseID != Building?.Building?.BaseID)
            {
                return 0;
            }
            if (node.Children?.Any() == true)
            {
                var item = node.DataObject as DrawingHierarchyItem;

                var isLevel = item?.Type == DrawingHierarchyTypeEnum.Level;
                var levelCount = 0;
                if (isLevel)
                {
                    levelCount = ItemToCount?.Invoke(item) ?? 0;
                }

                var recursiveCount = 0;
                foreach (var childNode in node.Children)
                {
                    var newNode = (ExtendedTreeNode)childNode;
                    var count = RecursiveCount(newNode, buildingBaseID);
                    // Stops the walk mid-way once the view model is disposed, leaving the
                    // remaining details unchanged.
                    if (IsDisposed)
                    {
                        break;
                    }

                    newNode.Detail = count <= 0 ? "" : count.ToString();
                    recursiveCount += count;
                }

                return isLevel ? levelCount : recursiveCount;
            }

            // The tree root carries no hierarchy item, so an empty root reports 0 instead of
            // calling ItemToCount.
            var nodeCount = node.IsTreeRoot ? 0 : ItemToCount?.Invoke(node.DataObject as DrawingHierarchyItem) ?? 0;

            if (IsDisposed)
            {
                return 0;
            }

            node.Detail = nodeCount <= 0 ? "" : nodeCount.ToString();
            return nodeCount;
        }

        private void UpdateStatus()
        {
            // Parsed as (no building and not a sold-unit project) or no nodes. For a sold-unit
            // project with no building and a zero counter, NoData is true and the text is "No
            // locations".
            NoData = Building == null && !IsSoldUnitProject || DrawingHierarchyItemCounter == 0;

            if (Building == null && IsSoldUnitProject && DrawingHierarchyItemCounter == 0)
            {
                NoDataText = L.T("No locations");
            }
            else if (Building == null)
            {
                NoDataText = L.T("No location selected");
            }
            else if (DrawingHierarchyItemCounter == 0)
            {
                NoDataText = L.T("No drawings");
            }
            else
            {
                NoDataText = null;
            }

            SetStatusChanged();
        }

        #region Default Drawing Utilities

        /// <summary>
        /// This decides whether a level gets the "Show" button in GetDrawingTreeNode.
        /// </summary>
        public bool HasDefaultDrawingOrLevelCut(DrawingHierarchyItem item)
        {
            return item.DefaultDrawingID != null || HasLevelCut(item);
        }

        public bool HasLevelCut(DrawingHierarchyItem item)
        {
            return item.Elevation != null && !string.IsNullOrWhiteSpace(item.LevelExternalID);
        }

        /// <summary>
        /// A default drawing takes precedence over a level cut; null is returned when the item has
        /// neither. Both branches read Building, so it must be set.
        /// </summary>
        public BimSelection GetDefaultDrawingOrLevelCut(DrawingHierarchyItem item)
        {
            if (item.DefaultDrawingID != null)
            {
                return BimSelection.From(Building.GetDrawing((int)item.DefaultDrawingID));
            }
            if (item.Elevation != null && !string.IsNullOrWhiteSpace(item.LevelExternalID))
            {
                return BimSelection.From(Building.Building.BaseID, Building.GetLevel(item.LevelExternalID));
            }
            return null;
        }

        #endregion
    }
}
