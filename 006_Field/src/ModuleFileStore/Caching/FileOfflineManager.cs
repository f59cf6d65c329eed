using Common;
using Common.BimEngine;
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using BIMProxy;
using Field.Caching;
using Field.Models;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.Services;
using Field.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
namespace Field.ModuleFileStore.Caching
{
    /// <summary>
    /// Singleton that keeps the offline queue, the current download and the failed items for the
    /// current project. ProjectID is read from the user data on each access, so it follows a
    /// project switch.
    /// </summary>
    internal class FileOfflineManager
    {
        /// <summary>
        /// The id of this client's (mobile of web) project.
        /// </summary>
        public int ProjectID => UserData.ProjectID;

        /// <summary>
        /// Files that should be downloaded for offline use.
        /// </summary>
        List<APP_FileStoreFile> QueuedFiles = new List<APP_FileStoreFile>();

        /// <summary>
        /// Files that could not have been downloaded for offline use.
        /// </summary>
        List<APP_FileStoreFile> FailedItems = new List<APP_FileStoreFile>();

        /// <summary>
        /// The file information of the file that is currently being downloaded.
        /// </summary>
        APP_FileStoreFile CurrentFile;

        /// <summary>
        /// The most recently used log id.
        /// </summary>
        int currentLogID = -1;

        /// <summary>
        /// The http client used for downloading drawings.
        /// </summary>
        HttpClient Client = new HttpClient();

        /// <summary>
        /// The singleton instance for <see cref="FileOfflineManager"/>.
        /// </summary>
        static FileOfflineManager _instance;

        /// <summary>
        /// A throwaway object to ensure thread safety for <see cref="FileOfflineManager.Instance"/>.
        /// </summary>
        static readonly object Locker = new object();

        /// <summary>
        /// Whether to download files using a mobile connection.
        /// </summary>
        public static bool MobileDataDownloadEnabled { set => AppSettings.SetBoolean(nameof(MobileDataDownloadEnabled), value); get => AppSettings.GetBoolean(nameof(MobileDataDownloadEnabled)); }

        /// <summary>
        /// Flag indicating that the <see cref="FileOfflineManager"> is currently making changes to the queue and does not wish to be fired.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Fires an event if there are changes to either the queue, <see cref="CurrentFile"/>, <see cref="FailedItems"/> or <see cref="FileStoreXMLCacheList.OfflineFileStoreXMLCacheList"/>.
        /// </summary>
        /// <param name="reset">When true, resets <see cref="FailedItems"/> and the most recent log id.</param>
        public void Fire(bool reset = false)
        {
            var pi = UserCache.Instance?.ProjectItemCache.CurrentProject;
            // Does nothing while a run is already in progress, when the current project has no
            // FileStore module, or when logged out.
            if (IsBusy || (pi?.Modules.Contains(CalbedexFieldModuleEnum.FileStore) != true) || !UserData.IsLoggedIn)
                return;
            else if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                // With no internet, Stop is still called so that listeners get a Changed event and
                // the download indicator clears.
                Stop();
                return;
            }
            // IsBusy is set before the background task starts and cleared only by Stop. This keeps
            // a second Fire from starting a parallel run.
            IsBusy = true;
            if (reset)
            {
                // A new list is created rather than cleared, so that a running loop that is still
                // reading the old list is not changed under it.
                FailedItems = new List<APP_FileStoreFile>();
                // -1 is below any real log id, so the next UpdateQueue always asks the server for
                // updated files.
                currentLogID = -1;
            }
            // The whole update and download cycle runs off the calling thread. Changed is raised
            // from this background thread.
            Task.Run(async () =>
            {
                try
                {
                    await RecursiveUpdateAndDownload();
                    // Runs after the loop so cache entries no longer needed are tidied once per run.
                    ProjectCache.Instance.GetFileStoreFileCache(ProjectID).Clean();
                }
                finally
                {
                    Stop();
                }
            });
        }

        /// <summary>
        /// Event that describes, when changed, that the <see cref="FileOfflineManager"> has changed value.
        /// </summary>
        public event EventHandler<int?> Changed;

        /// <summary>
        /// Updates the queue and gets the updated list from the web service <see cref="WS.Field.FileStoreGetUpdatedFiles4Async(APP_FileStoreUpdatedFilesData, int?)"/>.
        /// </summary>
        async Task UpdateQueue()
        {
            try
            {
                if (ProjectCache.Instance?.Settings == null || !UserData.IsLoggedIn)
                {
                    currentLogID = -1;
                    QueuedFiles.Clear();
                    return;
                }
                try
                {
                    var latestLogId = (await WS.Field.FileStoreGetLatestLogIDAsync()).Value;
                    // If the server log has not moved past the last processed id, nothing changed,
                    // so the queue is emptied and the loop in RecursiveUpdateAndDownload ends.
                    // Setting currentLogID to -1 forces the next pass to ask for updated files
                    // again.
                    if (latestLogId <= currentLogID)
                    {
                        QueuedFiles = new List<APP_FileStoreFile>();
                        return;
                    }
                    // The log id is stored before the updated-files request. If that request then
                    // fails, currentLogID is reset so that a later pass asks for these changes
                    // again.
                    currentLogID = latestLogId;
                } catch (Exception)
                {
                    //ignore
                }
                try
                {
                    var data = GetOfflineFilesAndFoldersData();
                    var updatedFiles = (await WS.Field.FileStoreGetUpdatedFiles4Async(data)).Value;
                    // When the server asks for a project cache update, the queue is left empty so
                    // the loop stops. The failed-items filter below is skipped for this pass.
                    if (updatedFiles.MustUpdateProjectCache)
                    {
                        QueuedFiles = new List<APP_FileStoreFile>();
                        UserCache.Instance.ProjectItemCache.Update();
                        return;
                    }
                    else
                    {
                        // The server's list replaces the queue rather than merging with it; a null
                        // list gives an empty queue.
                        QueuedFiles = new List<APP_FileStoreFile>(updatedFiles.UpdatedFiles ?? new List<APP_FileStoreFile>());
                        updatedFiles.RemovedFiles?.ForEach(ProjectCache.Instance.Settings.RemoveOfflineFile);
                    }
                } catch (Exception)
                {
                    //ignore
                    currentLogID = -1;
                    QueuedFiles = new List<APP_FileStoreFile>();
                }
                // Failed revisions are dropped from the queue so a failing file is not retried on
                // every pass, which would otherwise keep the loop running forever. They come back
                // only after Fire(true) or after removing or re-adding that file.
                QueuedFiles.RemoveAll(q => FailedItems.Any(f => f.AreaFileRevisionID == q.AreaFileRevisionID));
            }
            catch (Exception ex)
            {
                AppCenterLogger.TrackError(ex);
            }
        }

        /// <summary>
        /// From the offline cache, gets a <see cref="APP_FileStoreUpdatedFilesData"/> object that represents required data for the method <see cref="FileOfflineManager.UpdateQueue"/> to run.
        /// </summary>
        /// <returns></returns>
        APP_FileStoreUpdatedFilesData GetOfflineFilesAndFoldersData()
        {
            // Builds the request from the local selection. Only the folder types that are enabled
            // on the current project get their folder and file lists filled in.
            var fileCache = ProjectCache.Instance.GetFileStoreFileCache(ProjectID);
            var res = new APP_FileStoreUpdatedFilesData()
            {
                ExistingFiles = fileCache.GetExistingFiles(),
                FilesEnabled = UserCache.Instance.ProjectItemCache.CurrentProject.FilesEnabled,
                SharedFilesEnabled = UserCache.Instance.ProjectItemCache.CurrentProject.SharedFilesEnabled,
                PublishedFilesEnabled = UserCache.Instance.ProjectItemCache.CurrentProject.PublishedFilesEnabled
            };
            if (UserCache.Instance.ProjectItemCache.CurrentProject.FilesEnabled)
            {
                res.FolderIDs = ProjectCache.Instance.GetFileStoreFolderCache(APP_FileStoreFolderTypeEnum.Files).SelectedFolderAndSubFolderIDs ?? new List<int>();
                // This is the only place where a null file-id set is replaced with an empty list.
                // The published and shared branches call ToList directly.
                res.AreaFileIDs = ProjectCache.Instance.Settings.GetOfflineFileStoreAreaFileIDs(APP_FileStoreFolderTypeEnum.Files)?.ToList() ?? new List<int>();
            }
            if (UserCache.Instance.ProjectItemCache.CurrentProject.PublishedFilesEnabled)
            {
                res.PublishedFolderIDs = ProjectCache.Instance.GetFileStoreFolderCache(APP_FileStoreFolderTypeEnum.PublishedFiles).SelectedFolderAndSubFolderIDs ?? new List<int>();
                res.PublishedAreaFileIDs = ProjectCache.Instance.Settings.GetOfflineFileStoreAreaFileIDs(APP_FileStoreFolderTypeEnum.PublishedFiles).ToList();
            }
            if (UserCache.Instance.ProjectItemCache.CurrentProject.SharedFilesEnabled)
            {
                res.SharedFolderIDs = ProjectCache.Instance.GetFileStoreFolderCache(APP_FileStoreFolderTypeEnum.SharedFiles).SelectedFolderAndSubFolderIDs ?? new List<int>();
                res.SharedAreaFileIDs = ProjectCache.Instance.Settings.GetOfflineFileStoreAreaFileIDs(APP_FileStoreFolderTypeEnum.SharedFiles).ToList();
            }
            if (UserCache.Instance.ProjectItemCache.CurrentProject.DistributionListsEnabled)
                res.DistributionListFiles = GetFileLists(APP_FileStoreFolderTypeEnum.DistributionList);
            if (UserCache.Instance.ProjectItemCache.CurrentProject.VersionSetsEnabled)
                res.VersionSetFiles = GetFileLists(APP_FileStoreFolderTypeEnum.VersionSet);
            return res;
        }

        /// <summary>
        /// Gets the file store lists for the <see cref="ProjectCache"/>.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        List<APP_FileStoreUpdatedFilesFileList> GetFileLists(APP_FileStoreFolderTypeEnum type)
        {
            var lists = new List<APP_FileStoreUpdatedFilesFileList>();
            // Entries are (listID, areaFileID) pairs grouped by list. For example, (3,10), (3,11),
            // (5,10) gives list 3 with files [10, 11] and list 5 with file [10].
            foreach (var g in ProjectCache.Instance.Settings.GetOfflineFileStoreListFiles(type).GroupBy(f => f.Item1))
            {
                var list = g.Select(f => f.Item2).ToList();
                lists.Add(new APP_FileStoreUpdatedFilesFileList()
                {
                    ListID = g.Key,
                    AreaFileIDs = list
                });
            }
            return lists;
        }

        /// <summary>
        /// Starts a loop consisting of downloading the current items in the queue, then updating the queue - until the queue is empty.
        /// </summary>
        async Task RecursiveUpdateAndDownload()
        {
            // Recursion continues while the refreshed queue has items. Each level awaits the next
            // one, so a long series of server changes deepens the async chain.
            await UpdateQueue();
            if (QueuedFiles.Any())
            {
                await DownloadQueue();
                await RecursiveUpdateAndDownload();
            }
        }

        /// <summary>
        /// Downloads the current items in the queue.
        /// </summary>
        async Task DownloadQueue()
        {
            // Iterates over a snapshot, because UpdateQueue or Fire can replace QueuedFiles while
            // downloads run.
            var files = QueuedFiles.ToList();
            var appUtils = DependencyServiceFactory.AppUtils;

            foreach (var file in files)
            {
                // Rechecked before every file: the loop stops when the connection drops, when it
                // switches to cellular without mobile data being allowed, or when the user logs
                // out. Files that remain get picked up by a later Fire.
                if (!(appUtils.IsInternetAvailable() && (appUtils.GetConnection() == ConnectionType.WiFi || MobileDataDownloadEnabled) && UserData.IsLoggedIn))
                    break;
                CurrentFile = file;
                DispatchChanged(CurrentFile?.AreaFileID);
                // Files that are already cached, or no longer selected directly or through a
                // folder, are skipped without marking them as failed.
                if (!IgnoreFile(file))
                {
                    try
                    {
                        // A file linked to a drawing also needs the drawing and, when building
                        // data exists, its rooms. A failure in any of these marks the whole file
                        // as failed, and the file itself is then not downloaded.
                        if (file.DrawingID != null)
                        {
                            var drawing = await ProjectCache.Instance.Bim.LoadDrawingFromID(file.DrawingID.Value);
                            await OfflineUtilities.DownloadDrawingAsync(new BimDrawing(drawing), Client);
                            var bd = ProjectCache.Instance.Bim.GetBuildingDataByDrawingID(drawing.ID);
                            if (bd != null)
                            {
                                var success = await Loader.DownloadRoomsAsync(WS.Bim, bd.Building.BaseID);
                                if (!success)
                                    throw new Exception("Rooms could not be downloaded.");
                            }
                        }
                        // The file is downloaded last, so it only counts as done once the drawing
                        // and room parts have succeeded.
                        await ProjectCache.Instance.GetFileStoreFileCache(ProjectID).DownloadAndAddAsync(file);
                    }
                    catch (Exception)
                    {
                        // Any exception, including network errors, marks the file as failed.
                        // UpdateQueue then keeps it out of later queues.
                        FailedItems.Add(file);
                    }
                    CurrentFile = null;
                    DispatchChanged(file.AreaFileID);
                }
            }
        }

        /// <summary>
        /// Returns true if the given file is already downloaded, or indirectly selected for offline use.
        /// </summary>
        bool IgnoreFile(APP_FileStoreFile file)
        {
            // A cached URL counts as present. Because this is checked first, cached files are
            // never re-downloaded here.
            if(DataCache.Instance.Contains(file.GetURL()))
                return true;
            var selectedForOffline = ProjectCache.Instance.Settings.ContainsOfflineFile(file);
            // Distribution list and version set files have no folder selection, so only a direct
            // selection keeps them.
            if (file.FolderType == APP_FileStoreFolderTypeEnum.DistributionList || file.FolderType == APP_FileStoreFolderTypeEnum.VersionSet)
                return !selectedForOffline;
            var inOfflineFolder = ProjectCache.Instance.GetFileStoreFolderCache(file.FolderType).SelectedFolderAndSubFolderIDs.Contains(file.FolderID);
            return !selectedForOffline && !inOfflineFolder;
        }

        /// <summary>
        /// Flags the <see cref="FileOfflineManager"/> as finished, and regains write access.
        /// </summary>
        void Stop()
        {
            IsBusy = false;
            CurrentFile = null;
            DispatchChanged();
        }

        #region Add, delete, etc from queue
        /// <summary>
        /// Adds the given file to the queue, and selects it for offline use - then fires the event.
        /// </summary>
        /// <param name="file"></param>
        public void Add(APP_FileStoreFile file)
        {
            // The existing selection is cleared first with willAdd, so the file is not evicted
            // from the cache and no duplicate selection entry is kept.
            Remove(file, true);
            ProjectCache.Instance.Settings.AddOfflineFile(file);
            ProjectCache.Instance.Settings.Save();
            // Forces the next update pass to query the server, even if the log id has not changed.
            currentLogID = -1;
            DispatchChanged(file.AreaFileID);
        }

        /// <summary>
        /// Adds the given files to the queue, and selects them for offline use - then fires the event.
        /// </summary>
        public void Add(List<APP_FileStoreFile> files)
        {
            Remove(files, true);
            ProjectCache.Instance.Settings.AddOfflineFiles(files);
            currentLogID = -1;
            DispatchChanged();
            // Here the event fires before Save, unlike the single-file Add.
            ProjectCache.Instance.Settings.Save();
        }

        /// <summary>
        /// Adds the files and optionally subfolders of the given folder to the queue, and selects it for offline use - then fires the event.
        /// </summary>
        /// <param name="folder"></param>
        public void Add(APP_FileStoreFolder folder)
        {
            var type = folder.FolderType;
            Remove(folder, true);
            // The id list is changed in place. This relies on the settings returning their stored
            // list, not a copy.
            var ids = ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(type);
            ids.Add(folder.ID);
            // Once a folder is selected, files and subfolders that this folder already covers are
            // unselected, so that only the top-most selection is stored.
            RemoveTransitivelySelectedForOffline(type);
            ProjectCache.Instance.Settings.Save();
            // Marks the folder cache so that SelectedFolderAndSubFolderIDs takes the new selection
            // into account.
            ProjectCache.Instance.GetFileStoreFolderCache(type).SetSelectedFoldersChanged();
            currentLogID = -1;
            DispatchChanged(folder.ID);
        }

        /// <summary>
        /// Removes the file and optionally files and folders for offline use, with <param name="willAdd"/> to prevent unnecessary calcuations, and fires the event.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="willAdd"></param>
        public void Remove(APP_FileStoreFile file, bool willAdd = false)
        {
            ProjectCache.Instance.Settings.RemoveOfflineFile(file);
            // With willAdd the cached file is kept and no save or event happens, because the
            // caller re-adds it and saves right away.
            if (!willAdd)
            {
                ProjectCache.Instance.GetFileStoreFileCache(ProjectID).Remove(file.LYield());
                ProjectCache.Instance.Settings.Save();
                DispatchChanged(file.AreaFileID);
            }
            // Clearing the failure lets the file be queued again on the next pass.
            FailedItems.RemoveAll(f => f.AreaFileRevisionID == file.AreaFileRevisionID);
        }

        /// <summary>
        /// Removes the files and optionally files and folders for offline use, with <param name="willAdd"/> to prevent unnecessary calcuations, and fires the event.
        /// </summary>
        /// <param name="files"></param>
        /// <param name="willAdd"></param>
        public void Remove(List<APP_FileStoreFile> files, bool willAdd = false)
        {
            var fileCache = ProjectCache.Instance.GetFileStoreFileCache(ProjectID);
            foreach (var file in files)
            {
                ProjectCache.Instance.Settings.RemoveOfflineFile(file);
                FailedItems.RemoveAll(f => f.AreaFileRevisionID == file.AreaFileRevisionID);
            }
            if (!willAdd)
                fileCache.Remove(files);
            ProjectCache.Instance.Settings.Save();
            DispatchChanged();
        }

        /// <summary>
        /// Removes the file contents of the folder and optionally files and folders contained within it, with <param name="willAdd"/> to prevent unnecessary calcuations, and fires the event.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="willAdd"></param>
        public void Remove(APP_FileStoreFolder folder, bool willAdd = false)
        {
            var type = folder.FolderType;
            // All entries with this id are removed, in case it was stored more than once.
            ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(type).RemoveAll(x => x == folder.ID);
            if (!willAdd)
            {
                ProjectCache.Instance.GetFileStoreFileCache(ProjectID).Remove(folder);
                ProjectCache.Instance.GetFileStoreFileCache(ProjectID).Clean();
                ProjectCache.Instance.Settings.Save();
            }
            ProjectCache.Instance.GetFileStoreFolderCache(type).SetSelectedFoldersChanged();
            DispatchChanged(folder.ID);
        }

        /// <summary>
        /// With <see cref="IsTransitivelySelectedForOffline(APP_FileStoreFile)"/> this method removes all indirectly selected files an folders for offline use.
        /// </summary>
        /// <param name="type"></param>
        void RemoveTransitivelySelectedForOffline(APP_FileStoreFolderTypeEnum type)
        {
            // Snapshots are taken because Remove edits the underlying settings lists during the
            // loop.
            var files = ProjectCache.Instance.Settings.GetOfflineFileStoreAreaFileIDs(type).ToList();
            var folders = ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(type).ToList();
            foreach (var f in files)
            {
                // The cache lookup may return null; IsTransitivelySelectedForOffline returns false
                // for null.
                var file = ProjectCache.Instance.GetFileStoreFileCache(ProjectID).Get(f, type);
                if (IsTransitivelySelectedForOffline(file))
                    Remove(file, true);
            }
            foreach (var f in folders)
            {
                var folder = ProjectCache.Instance.GetFileStoreFolderCache(type).GetFolder(f);
                if (IsTransitivelySelectedForOffline(folder))
                    Remove(folder, true);
            }
        }
        #endregion

        #region Convenient checks
        /// <summary>
        /// Returns true if the file is selected for offline use due to a parent folder being selected for offline use.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool IsTransitivelySelectedForOffline(APP_FileStoreFile file, APP_FileStoreFolderTypeEnum? typeOverride = null)
        {
            // A type of 0 is treated as "no type" and never counts as selected through a folder.
            var type = typeOverride ?? file?.FolderType ?? 0;
            if (file == null || type == APP_FileStoreFolderTypeEnum.DistributionList || type == APP_FileStoreFolderTypeEnum.VersionSet || type == 0)
                return false;
            var folder = ProjectCache.Instance.GetFileStoreFolderCache(type).GetFolder(file.FolderID);
            // The true argument makes the file's own folder count as a parent. A file in a
            // selected folder is therefore transitively selected.
            var parents = ProjectCache.Instance.GetFileStoreFolderCache(type).GetParentFolders(folder, true);
            var foldersSelectedForOffline = ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(type) ?? new List<int>();
            if (parents.Any(f => foldersSelectedForOffline.Contains(f.ID)))
                return true;
            return false;
        }

        /// <summary>
        /// Returns true if the folder is selected for offline use due to a parent folder being selected for offline use.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static bool IsTransitivelySelectedForOffline(APP_FileStoreFolder folder)
        {
            if (folder == null)
                return false;
            var type = folder.FolderType;
            // The false argument leaves out the folder itself, so a folder that is selected
            // directly is not removed as redundant.
            var parents = ProjectCache.Instance.GetFileStoreFolderCache(type).GetParentFolders(folder, false);
            var foldersSelectedForOffline = ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(type) ?? new List<int>();
            if (parents.Any(f => foldersSelectedForOffline.Contains(f.ID)))
                return true;
            return false;
        }

        /// <summary>
        /// Returns true if the file is selected for offline use.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public bool IsSelected(APP_FileStoreFile file)
        {
            if (file == null || ProjectCache.Instance?.Settings == null)
                return false;
            var type = file.FolderType;
            var selectedForOffline = ProjectCache.Instance.Settings.ContainsOfflineFile(file);
            // Only file-folder types can be selected through a folder. Other types need a direct
            // selection.
            if (type.IsFileFolder())
                return selectedForOffline || ProjectCache.Instance.GetFileStoreFolderCache(type).SelectedFolderAndSubFolderIDs.Contains(file.FolderID);
            return selectedForOffline;
        }

        /// <summary>
        /// Returns true if the folder is selected for offline use, and optionally if <param name="includeSubFolders"/> is true - true if any of the sub folders of the folder is selected for offline use.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public bool IsSelected(APP_FileStoreFolder folder, bool includeSubFolders)
        {
            if (folder == null)
                return false;
            var id = folder.ID;
            var type = folder.FolderType;
            if (includeSubFolders)
                return ProjectCache.Instance.GetFileStoreFolderCache(type).SelectedFolderAndSubFolderIDs?.Contains(id) ?? false;
            return ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(type)?.Contains(folder?.ID ?? 0) ?? false;
        }

        /// <summary>
        /// Returns true if the file has been added to the queue.
        /// </summary>
        /// <param name="areaFileRevisionID"></param>
        /// <returns></returns>
        public bool Queued(int areaFileRevisionID) => QueuedFiles.Any(f => f.AreaFileRevisionID == areaFileRevisionID);

        /// <summary>
        /// Returns true if the file is being downloaded at the moment.
        /// </summary>
        /// <param name="areaFileRevisionID"></param>
        /// <returns></returns>
        public bool IsDownloading(int areaFileRevisionID) => CurrentFile?.AreaFileRevisionID == areaFileRevisionID;

        /// <summary>
        /// Returns true if a file in the folder is currently being downloaded or queued for downloading.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public bool IsDownloading(APP_FileStoreFolder folder)
        {
            var folderIDs = QueuedFiles.Select(f => f.FolderID).ToList();
            // A 0 is added when nothing is downloading. This assumes 0 is not a real subfolder id.
            folderIDs.Add(CurrentFile?.FolderID ?? 0);
            var subs = ProjectCache.Instance.GetFileStoreFolderCache(folder.FolderType).GetSubFolderIDs(folder.ID, true, true);
            return folderIDs.Intersect(subs).Any();
        }

        /// <summary>
        /// Returns true if a file in the folder has failed to download.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool IsFailed(APP_FileStoreFolder item)
        {
            var subfolders = ProjectCache.Instance.GetFileStoreFolderCache(item.FolderType).GetSubFolderIDs(item.ID, true, true);
            return FailedItems.Any(f => subfolders.Contains(f.FolderID));
        }

        /// <summary>
        /// Returns the offline status of the folder, <see cref="OfflineStatus"/>.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public OfflineStatus GetStatus(APP_FileStoreFolder item)
        {
            // The order of checks sets priority: downloading hides failed, and failed hides done.
            // The final SelectedForOffline branch applies whenever the earlier checks fall
            // through, because of the first check.
            if (!IsSelected(item, true))
                return OfflineStatus.None;
            else if (IsDownloading(item))
                return OfflineStatus.Downloading;
            else if (IsFailed(item))
                return OfflineStatus.Failed;
            else if (HasFolder(item))
                return OfflineStatus.Done;
            else if (IsSelected(item, true))
                return OfflineStatus.SelectedForOffline;
            return OfflineStatus.None;
        }

        /// <summary>
        /// Returns the offline status of the file, <see cref="OfflineStatus"/>.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public OfflineStatus GetStatus(APP_FileStoreFile item)
        {
            // For files the order differs from folders: a cached file shows Done even if a failure
            // is still recorded for it.
            var areaFileRevisionID = item.AreaFileRevisionID;
            if (!IsSelected(item))
                return OfflineStatus.None;
            else if (IsDownloading(areaFileRevisionID))
                return OfflineStatus.Downloading;
            else if (HasFile(item))
                return OfflineStatus.Done;
            else if (IsFailed(areaFileRevisionID))
                return OfflineStatus.Failed;
            else if (Queued(areaFileRevisionID))
                return OfflineStatus.Queued;
            else if (IsSelected(item))
                return OfflineStatus.SelectedForOffline;
            return OfflineStatus.None;
        }

        /// <summary>
        /// Returns an <see cref="OfflineStatusResult"/> consisting of icon name, offline status message and offline status.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public OfflineStatusResult GetStatusDetails(APP_FileStoreFile file)
        {
            if (file == null)
                return null;
            var status = GetStatus(file);
            var connection = DependencyServiceFactory.AppUtils.GetConnection();
            var hasUpdate = ProjectCache.Instance.GetFileStoreFileCache(ProjectID).HasOldVersion(file);
            var oflStatus = new OfflineStatusResult()
            {
                Icon = GetIcon(status),
                Status = status
            };
            switch (status)
            {
                case OfflineStatus.None:
                    oflStatus.Text = L.T("Not available");
                    break;
                case OfflineStatus.SelectedForOffline:
                    oflStatus.Text = GetSelectedForOfflineMessage(connection);
                    break;
                case OfflineStatus.Queued:
                    // Any connection other than Wi-Fi shows the waiting text, even when mobile
                    // data download is enabled.
                    oflStatus.Text = connection == ConnectionType.WiFi ? L.T("Queued") : L.T("Waiting for download...");
                    break;
                case OfflineStatus.Failed:
                    oflStatus.Text = hasUpdate ? L.T("Update failed") : L.T("Download failed");
                    break;
                case OfflineStatus.Done:
                    oflStatus.Text = L.T("Available");
                    break;
                case OfflineStatus.Downloading:
                    oflStatus.Text = hasUpdate ? L.T("Updating file...") : L.T("Downloading file...");
                    break;
            }
            return oflStatus;
        }

        /// <summary>
        /// Returns the description of a <see cref="OfflineStatus.SelectedForOffline"/> value depending on the given connection type.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public string GetSelectedForOfflineMessage(ConnectionType connection)
        {
            switch (connection)
            {
                case ConnectionType.WiFi:
                    return L.T("Queued");
                case ConnectionType.Cellular:
                    return MobileDataDownloadEnabled ? L.T("Queued") : L.T("Waiting for Wi-Fi...");
                case ConnectionType.None:
                default:
                    return L.T("Waiting for internet connection...");
            }
        }

        /// <summary>
        /// Returns the icon that represents the given <see cref="OfflineStatus"/>.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public OfflineIcon GetIcon(OfflineStatus status)
        {
            var connection = DependencyServiceFactory.AppUtils.GetConnection();
            switch (status)
            {
                case OfflineStatus.None:
                    return new OfflineIcon("");
                case OfflineStatus.SelectedForOffline:
                    return new OfflineIcon("RegistrationPendingGray.png");
                case OfflineStatus.Queued:
                    // Queued shows the grey pending icon only when there is no connection at all.
                    return new OfflineIcon(connection == ConnectionType.None ? "RegistrationPendingGray.png" : "RegistrationPending.png");
                case OfflineStatus.Failed:
                    return new OfflineIcon("RegistrationFailed.png");
                case OfflineStatus.Downloading:
                    return new OfflineIcon("RegistrationSending.png", true);
                case OfflineStatus.Done:
                    return new OfflineIcon("RegistrationOnDevice.png");
                default:
                    break;
            }
            return new OfflineIcon("");
        }

        /// <summary>
        /// Returns true if the file is downloaded.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public bool HasFile(APP_FileStoreFile file) => DataCache.Instance.Contains(file.GetURL());

        /// <summary>
        /// Returns true if the folder, and optionally all sub folders are downloaded.
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public bool HasFolder(APP_FileStoreFolder folder)
        {
            var type = folder.FolderType;
            var subs = ProjectCache.Instance.GetFileStoreFolderCache(type).GetSubFolderIDs(folder.ID, true, true);
            var files = ProjectCache.Instance.GetFileStoreFileCache(ProjectID).GetFilesFromFolders(subs, type);
            // A folder marked as having files but with none in the cache is not done yet. An empty
            // folder with no files counts as done.
            if (folder.ContainsFiles && !files.Any())
                return false;
            return files.All(HasFile);
        }

        /// <summary>
        /// Returns true if the file failed to download.
        /// </summary>
        /// <param name="areaFileRevisionID"></param>
        /// <returns></returns>
        public bool IsFailed(int areaFileRevisionID) => FailedItems.Any(f => f.AreaFileRevisionID == areaFileRevisionID);

        /// <summary>
        /// Fires the event.
        /// </summary>
        /// <param name="id"></param>
        void DispatchChanged(int? id = null) => Changed?.Invoke(this, id);
        #endregion

        /// <summary>
        /// Gets or creates the singleton instance.
        /// </summary>
        public static FileOfflineManager Instance
        {
            get
            {
                lock (Locker)
                {
                    // The lock ensures that concurrent first calls create only one instance.
                    return _instance ?? (_instance = new FileOfflineManager());
                }
            }
        }

        /// <summary>
        /// Returns a debug string with information.
        /// </summary>
        /// <returns></returns>
        public string GetDebugOfflineFileInfo()
        {
            var str = "";
            // Every enum type is listed, including ones that have no offline entries.
            foreach (var type in (APP_FileStoreFolderTypeEnum[])Enum.GetValues(typeof(APP_FileStoreFolderTypeEnum)))
            {
                str += type.ToString().ToUpper() + "\n";
                str += "Files:\n";
                foreach (var file in ProjectCache.Instance.Settings.GetOfflineFileStoreAreaFileIDs(type))
                {
                    var f = ProjectCache.Instance.GetFileStoreFileCache(ProjectID).Get(file, type);
                    str += f.Filename + "\n";
                }
                str += "\nFolders:\n";
                foreach (var folder in ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(type))
                {
                    var f = ProjectCache.Instance.GetFileStoreFolderCache(type).GetFolder(folder);
                    str += f.Name + "\n";
                }
                str += "\n\n";
            }
            return str;
        }
    }
}
