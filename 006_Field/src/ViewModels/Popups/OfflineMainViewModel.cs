/*
 * Backs the main offline-preparation popup, where the user picks checklist folders, task folders
 * and buildings to download and whether 3D is included. The constructor reads the saved selections
 * from project settings and resolves them against what the caches currently hold. Each collection
 * setter rebuilds its display label, writes the selection back to settings, saves, and recomputes
 * DownloadEnabled, so every change is persisted at once. ClearCache empties the selections, the
 * settings and the per-project caches, then calls UpdateCaches. GetFatTaskFolders returns the
 * selected task folders that IsFatFolder flags for their task count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    internal class OfflineMainViewModel : ViewModelBase
    {
        private List<APP_TaskFolder> _TaskFolders;
        /// <summary>
        /// No change notification is raised for the list itself; bindings learn of the change
        /// through TaskFoldersLabel and DownloadEnabled, which UpdateTaskFolders sets.
        /// </summary>
        public List<APP_TaskFolder> TaskFolders
        {
            get => _TaskFolders;
            set
            {
                _TaskFolders = value;
                UpdateTaskFolders();
            }
        }

        private FormattedString _TaskFoldersLabel;
        public FormattedString TaskFoldersLabel
        {
            get => _TaskFoldersLabel;
            set
            {
                _TaskFoldersLabel = value;
                OnPropertyChanged(nameof(TaskFoldersLabel));
            }
        }
        
        private List<APP_ChecklistFolder> _ChecklistFolders;
        public List<APP_ChecklistFolder> ChecklistFolders
        {
            get => _ChecklistFolders;
            set
            {
                _ChecklistFolders = value;
                UpdateChecklistFolders();
            }
        }

        private FormattedString _ChecklistFoldersLabel;
        public FormattedString ChecklistFoldersLabel
        {
            get => _ChecklistFoldersLabel;
            set
            {
                _ChecklistFoldersLabel = value;
                OnPropertyChanged(nameof(ChecklistFoldersLabel));
            }
        }

        private List<BuildingData> _Buildings;
        public List<BuildingData> Buildings
        {
            get => _Buildings;
            set
            {
                _Buildings = value;
                UpdateBuildings();
            }
        }

        private FormattedString _BuildingsLabel;
        public FormattedString BuildingsLabel
        {
            get => _BuildingsLabel;
            set
            {
                _BuildingsLabel = value;
                OnPropertyChanged(nameof(BuildingsLabel));
            }
        }

        /// <summary>
        /// Setting this saves settings even when the value is unchanged, because the setter does
        /// not compare old and new values.
        /// </summary>
        private bool _Offline3D;
        public bool Offline3D
        {
            get => _Offline3D;
            set
            {
                _Offline3D = value;
                UpdateOffline3D();
            }
        }

        private bool _DownloadEnabled;

        public bool DownloadEnabled
        {
            get { return _DownloadEnabled; }
            set
            {
                _DownloadEnabled = value;
                OnPropertyChanged(nameof(DownloadEnabled));
            }
        }

        /// <summary>
        /// False when there is no current project or its module list is null.
        /// </summary>
        public bool ShowTasks => Project?.Modules?.Contains(CalbedexFieldModuleEnum.Field) ?? false;
        public bool ShowChecklists => Project?.FormsEnabled ?? false;
        
        /// <summary>
        /// Read on each access, so ShowTasks and ShowChecklists follow whatever project the user
        /// cache currently holds.
        /// </summary>
        private ProjectItem Project => UserCache.Instance.ProjectItemCache.CurrentProject;

        public OfflineMainViewModel()
        {
            PageTitle = Common.Utilities.L.T("Prepare for offline");

            // All three saved selections are read into locals before any setter below runs,
            // because each setter overwrites its own setting with the resolved list.
            var savedChecklists = ProjectCache.Instance.Settings.OfflineChecklistIdentifiers ?? new List<ChecklistTypeIdentifier>();
            var savedBuildings =  ProjectCache.Instance.Settings.OfflineBuildings ?? new List<int>();
            // With no saved task folders (null or empty), the default is Inbox alone. Saved values
            // are stored as ints and are cast back to the enum here.
            var savedTaskFolders = ProjectCache.Instance.Settings.OfflineTaskFolders2 == null || !ProjectCache.Instance.Settings.OfflineTaskFolders2.Any() ?  new List<APP_TaskFolderTypeEnum>
            {
                APP_TaskFolderTypeEnum.Inbox
            } : ProjectCache.Instance.Settings.OfflineTaskFolders2.Select(f => (APP_TaskFolderTypeEnum) f);
            
            Offline3D = ProjectCache.Instance.Settings.Offline3D;

            var checklists = ProjectCache.Instance.ChecklistFolder.GetChecklistFolders();
            // Keeps only cached folders whose identifier matches a saved one, so saved folders
            // that no longer exist in the cache drop out of the selection and out of settings.
            ChecklistFolders = checklists?.Where(c => savedChecklists.Any(sc => sc.IsEqual(c.GetIdentifier()))).ToList();

            var taskFolders = ProjectCache.Instance.TaskFolder.Folders;
            // Task folders are matched by FolderType, the value that UpdateTaskFolders stores.
            TaskFolders = taskFolders?.Where(c => savedTaskFolders.Contains(c.FolderType)).ToList();

            // Buildings are matched by Building.BaseID, the value that UpdateBuildings stores.
            Buildings = ProjectCache.Instance.Bim.Buildings?.Where(b => savedBuildings.Contains(b.Building.BaseID)).ToList();
        }

        public void ClearCache()
        {
            // The resets go through the main thread because they raise property changes for bound
            // labels. Each setter also writes its empty selection back into settings and saves it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ChecklistFolders = new List<APP_ChecklistFolder>();
                TaskFolders = new List<APP_TaskFolder>();
                Buildings = new List<BuildingData>();
                Offline3D = false;
            });
            // Clear followed by Save persists the emptied settings, not just the in-memory copy.
            ProjectCache.Instance.Settings.Clear();
            ProjectCache.Instance.Settings.Save();

            ProjectCache.Instance.ProjectConfiguration.Clear();

            ProjectCache.Instance.ClearDashboardCache(ProjectID);
            
            ProjectCache.Instance.GetTaskListCache(ProjectID).Clear();
            ProjectCache.Instance.GetTaskCache(ProjectID).Clear();
            ProjectCache.Instance.TaskConfiguration.Clear();
            ProjectCache.Instance.TaskFolder.Clear();
            ProjectCache.Instance.LatestTasks.Clear();
            
            ProjectCache.Instance.GetChecklistListCache(ProjectID).Clear();
            ProjectCache.Instance.GetChecklistCache(ProjectID).Clear();
            ProjectCache.Instance.ChecklistConfiguration.Clear();
            ProjectCache.Instance.ChecklistFolder.Clear();
            
            ProjectCache.Instance.GetControlPlanRegistrationListCache(ProjectID, null).Clear();
            ProjectCache.Instance.GetControlPlanRegistrationCache(ProjectID).Clear();
            ProjectCache.Instance.ControlPlanConfiguration.Clear();
            ProjectCache.Instance.GetControlPlanItemExtentsCache(ProjectID).Clear();

            ProjectCache.Instance.GetCaptureListCache(ProjectID).Clear();
            ProjectCache.Instance.GetCaptureLocationPointCache(ProjectID).Clear();

            ProjectCache.Instance.Bim.Clear();
            ProjectCache.Instance.GetDrawingLinksCache(ProjectID, null).Clear();

            ProjectCache.Instance.GetMapCache(ProjectID).Clear();
            
            ProjectCache.Instance.Draft.Clear();
            ProjectCache.Instance.DraftList.Clear();

            FileStoreUtilities.ResetBox(ProjectID);

            ProjectCache.Instance.UpdateCaches(false, true);
        }
        
        private void UpdateChecklistFolders()
        {
            ChecklistFoldersLabel = ChecklistFolders.GetListLabel(v => v.Name).GetDefaultValueFormattedString();
            // Checklist folders are saved as identifiers, which the constructor matches with
            // IsEqual; a null list stores null.
            ProjectCache.Instance.Settings.OfflineChecklistIdentifiers = ChecklistFolders?.Select(x => x.GetIdentifier()).ToList();
            ProjectCache.Instance.Settings.Save();
            UpdateDownloadEnabled();
        }
        
        private void UpdateTaskFolders()
        {
            TaskFoldersLabel = TaskFolders.GetListLabel(v => v.Name, false).GetDefaultValueFormattedString();
            // Folder types are stored as ints; the constructor casts them back to
            // APP_TaskFolderTypeEnum.
            ProjectCache.Instance.Settings.OfflineTaskFolders2 = TaskFolders?.Select(x => (int)x.FolderType).ToList();
            ProjectCache.Instance.Settings.Save();
            UpdateDownloadEnabled();
        }
        
        private void UpdateBuildings()
        {
            BuildingsLabel = Buildings.GetListLabel(v => v.Building.Name, false).GetDefaultValueFormattedString();
            // Buildings are saved by BaseID only; the constructor looks them up again in the BIM
            // cache.
            ProjectCache.Instance.Settings.OfflineBuildings = Buildings?.Select(x => x.Building.BaseID).ToList();
            ProjectCache.Instance.Settings.Save();
            UpdateDownloadEnabled();
        }

        private void UpdateOffline3D()
        {
            ProjectCache.Instance.Settings.Offline3D = Offline3D;
            ProjectCache.Instance.Settings.Save();
            UpdateDownloadEnabled();
        }

        /// <summary>
        /// Reads the saved settings, not the properties. Offline3D alone never enables download;
        /// for example, Offline3D true with all three lists empty gives false.
        /// </summary>
        private void UpdateDownloadEnabled()
        {
            var s = ProjectCache.Instance.Settings;
            DownloadEnabled = (s.OfflineBuildings?.Any()).GetValueOrDefault() || (s.OfflineChecklistIdentifiers?.Any()).GetValueOrDefault() || (s.OfflineTaskFolders2?.Any()).GetValueOrDefault();
        }

        public List<APP_TaskFolder> GetFatTaskFolders()
        {
            var fatFolders = new List<APP_TaskFolder>();

            // A null TaskFolders is treated as empty, so the result is an empty list rather than
            // null.
            foreach (var folder in TaskFolders ?? new List<APP_TaskFolder>())
            {
                if (folder.FolderType.IsFatFolder(folder.Count))
                    fatFolders.Add(folder);
            }

            return fatFolders;
        }
    }
}
