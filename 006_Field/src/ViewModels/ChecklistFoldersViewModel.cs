/*
 * Builds the grouped list of checklist folders shown on a page, either for the root of the
 * project's checklist folder cache or for the children of one folder passed to the constructor.
 * The constructor subscribes to the cache's change and status events, stores the folder, and
 * builds the list once. Cache changes re-find the current folder in the refreshed tree and rebuild
 * the list, while status changes only refresh the busy, no-data and footer state. Refreshing, by
 * button or pull, fires outboxes and asks the cache to update, and the new data arrives back
 * through the change event.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Common.Caching;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Field.Views;
using Xamarin.Forms;

namespace Field.ViewModels
{
    internal sealed class ChecklistFoldersViewModel : SelectItemViewModel
    {
        private APP_ChecklistFolder Folder { get; set; }
        /// <summary>
        /// With no folder, which is the root page, the title falls back to the localized name of
        /// the Forms tab.
        /// </summary>
        public string FolderName => Folder?.Name ?? ModulesUtilities.TabName(ModulesTabbedPage.FieldTab.Forms, true);
        private ChecklistFolderCache Cache => ProjectCache.Instance.ChecklistFolder;
        private bool IsSubFolder { get; }

        public ChecklistFoldersViewModel(APP_ChecklistFolder folder)
        {
            IsPullToRefreshEnabled = true;
            ShowRefreshButton = true;
            PullToRefreshCommand = new Command(PullToRefresh);
            RefreshCommand = new ClickCommand(() => Update());

            // Both handlers are removed in DisposeViewModel; without that, the shared cache
            // instance would keep a reference to this view model and keep calling it.
            Cache.CacheChanged += FolderChanged;
            Cache.StatusChanged += FolderStatusChanged;

            Folder = folder;
            // Set once here, so a subfolder page stays a subfolder page even if Folder later
            // becomes null after a cache refresh.
            IsSubFolder = folder != null;

            PageTitle = FolderName;
            SetOrderBy(SortType.Checklists);
            SetupListItems();
        }

        protected override void DisposeViewModel()
        {
            Cache.CacheChanged -= FolderChanged;
            Cache.StatusChanged -= FolderStatusChanged;
        }

        /// <summary>
        /// Outboxes get true whenever a pull-to-refresh is in progress or the call is not sparse,
        /// so Update(sparse: true) from the refresh button passes false. The list itself is rebuilt
        /// later, in FolderChanged.
        /// </summary>
        public void Update(bool loadFromCache = false, bool sparse = false)
        {
            RegistrationUtilities.FireAllOutboxes(IsPullingToRefresh || !sparse);
            Cache.Update(loadFromCache);
            UpdateBusy();
        }

        private void SetupListItems()
        {
            UpdateBusy();

            List<APP_ChecklistFolder> folders = IsSubFolder ? Folder?.Children : Cache.ChecklistFolders;

            if (folders == null) folders = new List<APP_ChecklistFolder>();
            // Folders with children each become a group of their own, and childless folders are
            // collected into one "Other checklists" group. For example, A with children a1 and a2
            // plus a childless B gives a group A holding a1 and a2, and an Other group holding B.
            List<APP_ChecklistFolder> topFolders = folders.Where(f => f.Children != null && f.Children.Any()).ToList();
            List<APP_ChecklistFolder> subFolder = folders.Where(f => f.Children == null || !f.Children.Any()).ToList();

            List<ItemGroup> itemGroups = topFolders.Select(ToItemGroup).ToList();

            ItemGroup otherGroup = new ItemGroup(subFolder.Select(ToListItem)) { Name = $"{L.T("Other checklists")}" };

            if (otherGroup.Any())
            {
                itemGroups.Add(otherGroup);
            }

            // Custom filter folders are only added on the root page, and they come after the
            // folder groups.
            if (!IsSubFolder && (Cache.CustomFilterFolders?.Any() ?? false))
            {
                itemGroups.AddRange(Cache.CustomFilterFolders.Select(ToItemGroup));
            }

            // With nothing to show, the method returns early and the existing collection is left
            // untouched.
            if (!itemGroups.Any()) return;

            // When the only group is "Other checklists", its items are shown as a flat list rather
            // than under a single header.
            if (itemGroups.Count == 1 && itemGroups.First() == otherGroup)
            {
                SetCollectionFromList(otherGroup);
                return;
            }

            SetCollectionFromList(itemGroups);
        }

        private void FolderChanged(object sender, EventArgs e)
        {
            // Update the folder to the latest object
            if (Folder != null)
            {
                // The cache hands out new folder objects after an update, so the current folder is
                // looked up again across the whole flattened tree by checklist type, work package
                // and workflow IDs. If no match is found, Folder becomes null, the old title is
                // kept, and UpdateBusy then reports no data.
                Folder = Cache.ChecklistFolders?.Flatten(folder => folder.Children).FirstOrDefault(cf =>
                                                                                                       cf.ChecklistTypeID == Folder.ChecklistTypeID &&
                                                                                                       cf.WorkPackageID == Folder.WorkPackageID &&
                                                                                                       cf.WorkflowID == Folder.WorkflowID);

                if (Folder != null)
                {
                    PageTitle = FolderName;
                }
            }

            SetupListItems();

            UpdateBusy();
        }

        /// <summary>
        /// The failed flag is not used; any status change only refreshes the busy and no-data
        /// state.
        /// </summary>
        private void FolderStatusChanged(object sender, bool failed)
        {
            UpdateBusy();
        }

        private void UpdateBusy()
        {
            // A subfolder page has data while its folder still resolves, and the root page has
            // data while the cache holds at least one folder.
            NoData = IsSubFolder ? (Folder == null) : !(Cache.ChecklistFolders?.Any() ?? false);

            UpdateNoData(Cache, errorMessage: L.T("No checklists"), allowToasts: true);
            // The footer text is built from the cache's updating flag and its last update time.
            TableFooterText = Common.Utilities.CalbedexUtil.GetUpdatedText(((ICache)Cache).Updating, Cache.LastUpdated);
        }

        private void PullToRefresh()
        {
            // The flag is set before Update so that Update fires outboxes with true.
            IsPullingToRefresh = true;
            Update();
        }

        private static ItemGroup ToItemGroup(APP_ChecklistFolder folder)
        {
            return new ItemGroup(folder.Children?.Select(ToListItem)) { Name = folder.Name };
        }

        private static ItemGroup ToItemGroup(APP_CustomChecklistFilterFolder folder)
        {
            return new ItemGroup(folder.Filters.Select(ToListItem)) { Name = folder.Name };
        }

        private static ListItem ToListItem(APP_ChecklistFolder checklistFolder)
        {
            return new ListItem
            {
                ID = checklistFolder.ChecklistTypeID ?? 0,
                Data = checklistFolder,
                Name = checklistFolder.Name,
                Detail = checklistFolder.GetDetails(),
                Navigate = true
            };
        }

        private static ListItem ToListItem(APP_CustomChecklistFilter filter)
        {
            return new ListItem
            {
                Data = filter,
                Name = filter.Name,
                Detail = filter.Count > 0 ? $"{filter.Completed}/{filter.Count}" : null,
                Navigate = true
            };
        }
    }
}
