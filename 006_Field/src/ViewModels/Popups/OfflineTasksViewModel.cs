/*
 * Backs the popup for choosing task folders to keep offline, built on MultiSelectViewModel. List
 * items come from the task folder cache, leave out the All folder, and get the folder's task count
 * added to their name. Items are identified by folder type. Cache changes are passed on as
 * TaskFolderReady and refresh the no-data state, and the subscription is removed on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Caching;
using Field.Service;
using Field.Utilities;

namespace Field.ViewModels.Popups
{
    internal class OfflineTasksViewModel : MultiSelectViewModel<APP_TaskFolder, FolderItem>
    {
        public TaskFolderCache TaskFolderCache =>  ProjectCache.Instance.TaskFolder;

        public event EventHandler TaskFolderReady;

        public OfflineTasksViewModel(List<APP_TaskFolder> selectedItems)
        {
            PageTitle = Common.Utilities.L.T("Tasks");
            SelectedItems = selectedItems;
            
            TaskFolderCache.CacheChanged += TaskFolderCache_CacheChanged;
            UpdateBusy();
        }
        
        /// <summary>
        /// Returns an empty list rather than null while the cache has no folders, so callers can
        /// enumerate the result without a check.
        /// </summary>
        public override List<FolderItem> GetListItems()
        {
            if (ProjectCache.Instance.TaskFolder.Folders == null)
                return new List<FolderItem>();

            var items = ProjectCache.Instance.TaskFolder.Folders?.Where(folder => folder.FolderType != APP_TaskFolderTypeEnum.All).Select(x => new FolderItem(x)).ToList();
            foreach (var item in items)
                item.Name += string.Format(" ({0})", item.TaskFolder.Count);

            return items;
        }
        
        public override string GetID(APP_TaskFolder item)
        {
            // Identity is the folder type name, so two folders of the same type share one ID.
            return item.FolderType.ToString();
        }
        
        private void TaskFolderCache_CacheChanged(object sender, object e)
        {
            TaskFolderReady?.Invoke(null, EventArgs.Empty);
            UpdateBusy();
        }

        protected void UpdateBusy()
        {
            // NoData is true when the cache holds no folders collection or an empty one.
            var hasData = TaskFolderCache.Folders != null && TaskFolderCache.Folders.Any();
            NoData = !hasData;
            UpdateNoData(TaskFolderCache, false, Common.Utilities.L.T("No tasks"), "");
        }

        protected override void DisposeViewModel()
        {
            base.DisposeViewModel();
            TaskFolderCache.CacheChanged -= TaskFolderCache_CacheChanged;
        }
    }
}
