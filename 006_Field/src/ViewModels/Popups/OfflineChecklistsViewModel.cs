/*
 * Offers checklists for offline selection, grouped by their folder path. GetListItems walks the
 * folder tree from a synthetic root, keeping only checklists whose template allows writing to
 * existing checklists, and moves the unnamed top-level group to the end. The view model listens to
 * both the folder cache and the configuration cache; when neither is updating it raises
 * ChecklistFolderReady and refreshes the no-data state. DisposeViewModel removes both
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Field.Caching;
using Field.Models.Checklist;
using Field.Service;
using Field.Utilities;

using Common.Caching;
using Common.Utilities;

namespace Field.ViewModels.Popups
{
    internal class OfflineChecklistsViewModel : MultiSelectViewModel<APP_ChecklistFolder, FolderGroup>
    {
        public EventHandler ChecklistFolderReady;

        public ChecklistFolderCache Cache => ProjectCache.Instance.ChecklistFolder;
        public ChecklistConfigurationCache ConfigurationCache => ProjectCache.Instance.ChecklistConfiguration;

        public OfflineChecklistsViewModel(List<APP_ChecklistFolder> selectedChecklists)
        {
            PageTitle = L.T(ETranslationTag.Checklists);
            SelectedItems = selectedChecklists;
            // Setting IncludeAll false also makes the list visible, and AllowNone lets the user
            // clear every selection.
            IncludeAll = false;
            AllowNone = true;

            Cache.CacheChanged += Cache_CacheChanged;
            ConfigurationCache.CacheChanged += Cache_CacheChanged;

            UpdateBusy();

        }



        /// <summary>
        /// Selection matching in the base class uses this identifier.
        /// </summary>
        public override string GetID(APP_ChecklistFolder checklist)
        {
            return checklist.ToStringIdentifier();
        }

        public override List<FolderGroup> GetListItems()
        {
            List<APP_ChecklistFolder> checklistFolders = ProjectCache.Instance.ChecklistFolder.ChecklistFolders;

            List<FolderGroup> groups = new List<FolderGroup>();

            // A nameless root wraps the top-level folders so the walk can treat them as children
            // and collect top-level checklists under an empty title.
            APP_ChecklistFolder rootFolder = new APP_ChecklistFolder()
            {
                Children = checklistFolders
            };

            AddChecklistsRecursively(rootFolder, "", groups);

            // The root is visited first, so if it holds checklists its empty-titled group is the
            // first entry and is moved to the end.
            FolderGroup noRootGroup = groups.FirstOrDefault();
            if (noRootGroup?.Title == "")
            {
                groups.Remove(noRootGroup);

                groups.Add(noRootGroup);
            }


            return groups;

        }

        private void AddChecklistsRecursively(APP_ChecklistFolder folder, string name, List<FolderGroup> groups)
        {
            // Only direct children of type Checklist become entries, and a null folder or child
            // list yields none.
            List<APP_ChecklistFolder> checklists = folder?.Children?.Where(c => c.Type == APP_ChecklistFolderTypeEnum.Checklist).ToList() ?? new List<APP_ChecklistFolder>();

            if (checklists.Any())
            {
                var group = new FolderGroup() { Title = name };
                foreach (var item in checklists)
                {
                    var template = ProjectCache.Instance.ChecklistConfiguration.GetTemplate(item.ChecklistTypeID.GetValueOrDefault());

                    if (FieldChecklistUtilities.HasWriteAccessToExistingChecklists(template))
                    {
                        group.Add(new FolderItem(item));
                    }
                }
                // The group is added even if no checklist passes the write-access check, so it can
                // be empty.
                groups.Add(group);
            }

            foreach (APP_ChecklistFolder child in folder?.Children ?? new List<APP_ChecklistFolder>())
            {
                // A child's title joins the parent title and the child's name with a dash, so
                // nested folders show their path.
                string newName = CalbedexUtil.Join(" – ", name, child.Name);
                AddChecklistsRecursively(child, newName, groups);
            }
        }
        private void Cache_CacheChanged(object sender, object e)
        {
            // Events raised while either cache is still updating are ignored, so listeners only
            // hear about finished updates.
            if (((ICache)Cache).Updating || ((ICache)ConfigurationCache).Updating)
            {
                return;
            }

            ChecklistFolderReady?.Invoke(null, EventArgs.Empty);

            UpdateBusy();

        }

        private void UpdateBusy()
        {
            bool hasFolders = Cache.ChecklistFolders?.Any() ?? false;
            bool hasTemplates = ConfigurationCache.Templates?.Any() ?? false;
            // Missing folders or missing templates both count as no data.
            bool isNoDataOrUpdating = !hasFolders || !hasTemplates;
            NoData = isNoDataOrUpdating;
            UpdateNoData(new List<ICache> { Cache, ConfigurationCache }, false, L.T(ETranslationTag.No_checklists), "", true);
        }

        protected override void DisposeViewModel()
        {
            base.DisposeViewModel();

            Cache.CacheChanged -= Cache_CacheChanged;
            ConfigurationCache.CacheChanged -= Cache_CacheChanged;
        }

    }
}
