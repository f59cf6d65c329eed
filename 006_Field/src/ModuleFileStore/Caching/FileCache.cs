/*
 * Caches file-store file lists in a local SQLite database for one container: a folder, version
 * set, distribution list or custom filter view. It also tracks which files have downloaded content
 * in DataCache. Remote loads go through the field service and end in SetFiles, which stores the
 * list and signals the base class. SaveToCache then replaces the container's rows but keeps each
 * file's LastTouched value. Downloads stamp LastTouched with the current time and removals clear
 * it, and Clean uses it to evict downloaded content beyond the most recent few files that aren't
 * selected for offline use. Custom filters store only a list of AreaFileIDs, and their files are
 * resolved by matching those IDs against FileEntry rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using BIMProxy;
using Common;
using Common.Caching;
using Common.Extensions;
using Field.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.Utilities;
using Field.Utilities.ExtensionMethods;
using Microsoft.AppCenter.Crashes;
using SQLite;
using static Common.Utilities.UrlUtilities;

namespace Field.ModuleFileStore.Caching
{
    /// <summary>
    /// FolderType and ContainerID scope the loads, saves and container searches, while Get, Insert,
    /// Remove, Clean and similar members work across every row regardless of container.
    /// </summary>
    internal class FileCache : FieldProgramCacheBase
    {
        /// <summary>
        /// Stored in FileEntry rows as an int, so every query casts it before comparing.
        /// </summary>
        public APP_FileStoreFolderTypeEnum FolderType { get; set; }
        /// <summary>
        /// For a custom filter this holds the filter's ViewID, which is also used as the FilterID
        /// of the stored ID list.
        /// </summary>
        public int ContainerID { get; set; }
        /// <summary>
        /// Null until a remote or cache load sets it, and null again after Reset.
        /// </summary>
        public List<APP_FileStoreFile> Files { get; set; }

        /// <summary>
        /// Get-only, so only the filter constructor can set it; it selects the ID-list storage path
        /// in LoadRemoteData, SaveToCache and LoadFromCache.
        /// </summary>
        public bool IsCustomFilter { get; }

        /// <summary>
        /// Every other constructor chains here, so both tables exist before any query runs; this
        /// overload leaves ContainerID at 0.
        /// </summary>
        public FileCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
        {
            CreateTableLocked<FileEntry>();
            CreateTableLocked<FileStoreCustomFilterFileEntry>();
        }
        public FileCache(int projectID, ExtendedSQLiteConnection database, APP_FileStoreFolder folder) : this(projectID, database)
        {
            ContainerID = folder.ID;
            FolderType = folder.FolderType;
        }

        public FileCache(int projectID, ExtendedSQLiteConnection database, APP_VersionSet versionSet) : this(projectID, database)
        {
            ContainerID = versionSet.ID;
            FolderType = APP_FileStoreFolderTypeEnum.VersionSet;
        }
        public FileCache(int projectID, ExtendedSQLiteConnection database, APP_DistributionList distributionList) : this(projectID, database)
        {
            ContainerID = distributionList.ID;
            FolderType = APP_FileStoreFolderTypeEnum.DistributionList;
        }

        /// <summary>
        /// The folder type is passed in separately because a filter can apply to Files,
        /// PublishedFiles or SharedFiles.
        /// </summary>
        public FileCache(int projectID, ExtendedSQLiteConnection database, APP_FileStoreCustomFilter filter, APP_FileStoreFolderTypeEnum type) : this(projectID, database)
        {
            ContainerID = filter.ViewID;
            FolderType = type;
            IsCustomFilter = true;
        }

        /// <summary>
        /// Folder types not listed here send no request, so SetFiles and FinishedUpdating are never
        /// reached for them; request failures are routed to LoadRemoteFailed.
        /// </summary>
        protected override void LoadRemoteData()
        {
            switch (FolderType)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    if (IsCustomFilter)
                    {
                        // Custom filters are fetched by view ID rather than by folder ID, using
                        // the same folder type.
                        GetFieldService().BeginFileStoreGetFilesByViewID(FolderType, ContainerID, LoadRemoteFailed,
                                                                         r => SetFiles(r.Value));
                    }
                    else
                    {
                        GetFieldService().BeginFileStoreGetFiles2(FolderType, ContainerID, LoadRemoteFailed,
                                                                  r => SetFiles(r.Value));
                    }
                    break;
                case APP_FileStoreFolderTypeEnum.DistributionList:
                    GetFieldService().BeginFileStoreGetDistributionListFiles2(ContainerID, LoadRemoteFailed, r => SetFiles(r.Value));
                    break;
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    GetFieldService().BeginFileStoreGetVersionSetFiles(ContainerID, LoadRemoteFailed, r => SetFiles(r.Value));
                    break;
            }
        }

        /// <summary>
        /// Files must be assigned before FinishedUpdating(true) so that whatever the base class
        /// does on completion sees the new list.
        /// </summary>
        private void SetFiles(List<APP_FileStoreFile> files)
        {
            Files = files;
            FinishedUpdating(true);
        }

        /// <summary>
        /// Runs inside one Database.Execute call. It replaces the container's rows and carries over
        /// LastTouched for files that reappear. For example, if an old row for AreaFileID 7 has
        /// LastTouched T and the new list still has 7, the new row gets T; a file missing from the
        /// new list loses its row and timestamp.
        /// </summary>
        protected override void SaveToCache()
        {
            Database.Execute(db =>
            {
                List<FileEntry> existingEntries;
                if (IsCustomFilter)
                {
                    // Each filter keeps a single ID-list row, so the old one is deleted before the
                    // fresh list is written.
                    db.Table<FileStoreCustomFilterFileEntry>().Delete(entry => entry.FilterID == ContainerID);
                    var filterEntry = new FileStoreCustomFilterFileEntry(Files, ContainerID);
                    db.Insert(filterEntry);
                    // The filter branch matches rows only by AreaFileID, so rows from any folder
                    // type or container with those IDs are captured and then deleted.
                    existingEntries =
                        db.Table<FileEntry>().Where(file => filterEntry.Data.FileIDs.Contains(file.AreaFileID)).ToList();
                    db.Table<FileEntry>().Delete(file => filterEntry.Data.FileIDs.Contains(file.AreaFileID));
                }
                else
                {
                    // Existing rows are read before the delete so their LastTouched values survive
                    // the replace.
                    existingEntries =
                        db.Table<FileEntry>().Where(file => file.FolderType == (int)FolderType && file.ContainerID == ContainerID).ToList();
                    db.Table<FileEntry>().Delete(file => file.FolderType == (int)FolderType && file.ContainerID == ContainerID);
                }
                // Existing rows that share an AreaFileID, which can happen in the filter branch
                // since that lookup ignores folder type, keep the most recently touched one.
                var existingEntryDictionary = existingEntries.GroupBy(entry => entry.AreaFileID)
                                                             .ToDictionary(group => group.Key,
                                                                           group => group.OrderByDescending(entry => entry.LastTouched).First());
                // Iterates Files without a null check, so SaveToCache expects a completed load.
                List<FileEntry> entries = Files.Select(file =>
                {
                    var newEntry = new FileEntry(file);
                    //Preserve last touched date on existing entries
                    if (existingEntryDictionary.TryGetValue(file.AreaFileID, out FileEntry existingEntry))
                    {
                        newEntry.LastTouched = existingEntry.LastTouched;
                    }
                    return newEntry;
                }).ToList();
                // The second argument runs the bulk insert in a single transaction.
                db.InsertAll(entries, true);
            });
        }

        /// <summary>
        /// Clearing Files after the base reset forces the next use to reload.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Files = null;
        }

        /// <summary>
        /// Deletes every row in both tables for all containers and filters, not only this cache's
        /// container.
        /// </summary>
        public override void Clear()
        {
            Database.Execute(db => db.Table<FileEntry>().Delete(x => true));
            Database.Execute(db => db.Table<FileStoreCustomFilterFileEntry>().Delete(x => true));
            Reset();
        }

        /// <summary>
        /// Returns false when the cached list is empty, so an empty container counts the same as a
        /// cache miss; a filter without a stored ID list gets an empty list and also returns false.
        /// </summary>
        protected override bool LoadFromCache()
        {
            return Database.Execute(db =>
            {
                if (IsCustomFilter)
                {
                    var fileIDs = db.Table<FileStoreCustomFilterFileEntry>().FirstOrDefault(x => x.FilterID == ContainerID);
                    // The ID list is applied as a Contains filter, so result order follows table
                    // order rather than the stored list order.
                    Files = fileIDs != null
                                ? db.Table<FileEntry>().Where(entry => fileIDs.Data.FileIDs.Contains(entry.AreaFileID)).Select(
                                    x => x.Data).ToList()
                                : new List<APP_FileStoreFile>();
                }
                else
                {
                    Files = db.Table<FileEntry>()
                                          .Where(
                                              entry => entry.FolderType == (int) FolderType && entry.ContainerID == ContainerID)
                                          .Select(x => x.Data).ToList();
                }
                return Files.Any();
            });
        }

        /// <summary>
        /// A null Files is treated as an empty list, so calling this before a load does nothing.
        /// </summary>
        public void UpdateDetails()
        {
            foreach (APP_FileStoreFile file in Files ?? new List<APP_FileStoreFile>())
            {
                file.UpdateDetail();
            }
        }

        /// <summary>
        /// The delete matches only AreaFileID and folder type, so a row from any container or
        /// revision is replaced. With copyLastTouched, GetEntry also requires the same revision ID,
        /// so a timestamp carries over only when the revision is unchanged; otherwise the
        /// lastTouched argument (possibly null) is kept.
        /// </summary>
        public void Insert(APP_FileStoreFile file, bool copyLastTouched, DateTime? lastTouched = null)
        {
            var newEntry = new FileEntry(file)
            {
                LastTouched = lastTouched
            };
            if (copyLastTouched)
            {
                FileEntry existingEntry = GetEntry(file);
                if (existingEntry != null)
                {
                    newEntry.LastTouched = existingEntry.LastTouched;
                }
            }
            // Delete and insert are separate Execute calls, not one transaction.
            Database.Execute(db => db.Table<FileEntry>()
                                     .Delete(f => f.AreaFileID == file.AreaFileID && f.FolderType == (int) file.FolderType));
            Database.Execute(db => db.Insert(newEntry));
        }

        /// <summary>
        /// Blank or whitespace queries return an empty list without touching the database. The
        /// folder type is always enforced, and ContainerID only when onlyThisFolder is true.
        /// </summary>
        public List<APP_FileStoreFile> GetSearchResults(string query, bool onlyThisFolder)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return new List<APP_FileStoreFile>();
            }
            // The query is lowercased and quotation marks are removed before the substring match
            // against SearchString.
            query = query.ToLower().RemoveQuotations();
            return Database.Execute(db => db.Table<FileEntry>().Where(f => f.FolderType == (int)FolderType).Where(f => !onlyThisFolder || f.ContainerID == ContainerID).Where(f => f.SearchString.Contains(query)).Select(f => f.Data).ToList());
        }

        /// <summary>
        /// A null Value from the service leaves the cache unchanged and returns null. Otherwise the
        /// cached row for that AreaFileID and type is replaced by the fresh file without carrying
        /// its LastTouched.
        /// </summary>
        public async Task<APP_FileStoreFile> GetRemote(int areaFileID, APP_FileStoreFolderTypeEnum type, int? listID = null)
        {
            ResponseAPP_FileStoreFile response = await GetFieldService().GetLatestFilesByAreaFileIDAsync(type, areaFileID, listID);
            APP_FileStoreFile file = response.Value;
            if (file == null)
                return null;
            Database.Execute(db =>
            {
                db.Table<FileEntry>().Delete(f => f.AreaFileID == areaFileID && f.FolderType == (int)type);
                db.Insert(new FileEntry(file));
            });
            return file;
        }

        /// <summary>
        /// Returns the remote file only when its Version is strictly greater. For example, cached
        /// version 3 against remote 4 returns the remote file, and remote 3 returns null. The cache
        /// row is overwritten by GetRemote in both cases.
        /// </summary>
        public async Task<APP_FileStoreFile> GetNewestFile(APP_FileStoreFile file)
        {
            APP_FileStoreFile actualFile;
            switch (file.FolderType)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                case APP_FileStoreFolderTypeEnum.DistributionList:
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    actualFile = await GetRemote(file.AreaFileID, file.FolderType, file.ListID);
                    break;
                // Incoming files are never checked remotely, so they never report a newer version.
                case APP_FileStoreFolderTypeEnum.Incoming:
                    actualFile = null;
                    break;
                // Types without a case, such as BIM, throw instead of returning null.
                default:
                    throw new ArgumentOutOfRangeException(nameof(file.FolderType));
            }
            // When actualFile is null the lifted comparison is false, so null is returned.
            return actualFile?.Version > file.Version ? actualFile : null;
        }

        /// <summary>
        /// Returns the first match from any container, because ContainerID is not part of the
        /// filter.
        /// </summary>
        public APP_FileStoreFile Get(int areaFileID, APP_FileStoreFolderTypeEnum type)
        {
            return Database.Execute(db => db.Table<FileEntry>()
                                               .FirstOrDefault(
                                                   f => f.AreaFileID == areaFileID && f.FolderType == (int) type)?.Data);
        }

        /// <summary>
        /// Drawings are looked up only among BIM-type rows, by DrawingID.
        /// </summary>
        public APP_FileStoreFile Get(ViewDrawing drawing)
        {
            if (drawing == null)
                return null;
            return Database.Execute(db => db.Table<FileEntry>()
                                               .FirstOrDefault(
                                                   f => f.DrawingID == drawing.ID && f.FolderType == (int) APP_FileStoreFolderTypeEnum.BIM)?.Data);
        }

        /// <summary>
        /// BatchMap splits the folder IDs into groups of 50 and runs one Contains query per group
        /// before combining the results.
        /// </summary>
        public List<APP_FileStoreFile> GetFilesFromFolders(List<int> folderIDs, APP_FileStoreFolderTypeEnum type)
        {
            return Database.Execute(db => folderIDs.BatchMap(50, ids => db.Table<FileEntry>().Where(f => ids.Contains(f.ContainerID) && f.FolderType == (int) type).Select(f => f.Data).ToList()));
        }

        /// <summary>
        /// Loads every FileEntry row into memory, then keeps those whose download URL is present in
        /// DataCache and returns their file and revision IDs.
        /// </summary>
        public List<APP_FileStoreFileReference> GetExistingFiles()
        {
            return Database.Execute(db =>
                                        db.Table<FileEntry>()
                                          .ToList()
                                          .Select(
                                              d =>
                                                  new
                                                  {
                                                      AreaFileID = d.AreaFileID,
                                                      AreaFileRevisionsID = d.AreaFileRevisionsID,
                                                      DownloadURL = d.DownloadURL
                                                  })
                                          .ToList()
                                          .Where(
                                              file =>
                                                  file.DownloadURL != null &&
                                                  DataCache.Instance.Contains(file.DownloadURL.GetURL()))
                                          .Select(
                                              file =>
                                                  new APP_FileStoreFileReference()
                                                  {
                                                      AreaFileID = file.AreaFileID,
                                                      AreaFileRevisionID = file.AreaFileRevisionsID
                                                  })
                                          .ToList());
        }

        /// <summary>
        /// Unlike Get, this also matches the revision ID, so a cached row for a different revision
        /// yields null.
        /// </summary>
        private FileEntry GetEntry(APP_FileStoreFile file)
        {
            return Database.Execute(db => db.Table<FileEntry>()
                                               .FirstOrDefault(
                                                   f =>
                                                       f.AreaFileID == file.AreaFileID &&
                                                       f.AreaFileRevisionsID == file.AreaFileRevisionID &&
                                                       f.FolderType == (int) file.FolderType));
        }

        /// <summary>
        /// Insert runs after the download completes with copyLastTouched false, so the row is
        /// replaced and stamped with the current time; the returned path comes from DataCache for
        /// the same URL.
        /// </summary>
        public async Task<string> GetOrDownload(APP_FileStoreFile file)
        {
            //The lastTouched stuff here is to ensure that the file is bumped up in the download queue if it's already in the queue,
            //and therefore wasn't bumped up when the download was initialized
            string url = file.GetURL();

            await DataCache.Instance.GetOrDownload(url);
            Insert(file, false, DateTime.Now);

            return DataCache.Instance.GetLocalFilePath(url);
        }

        /// <summary>
        /// The thumbnail is fetched only when its URL is not blank, and the row is stamped with the
        /// current time only after both downloads finish.
        /// </summary>
        public async Task DownloadAndAddAsync(APP_FileStoreFile file)
        {
            await DataCache.Instance.DownloadAndAddAsync(file.GetURL());
            if (!string.IsNullOrWhiteSpace(file.ThumbnailURL))
            {
                await DataCache.Instance.DownloadAndAddAsync(file.ThumbnailURL);
            }
            Insert(file, false, DateTime.Now);
        }

        /// <summary>
        /// For each file not selected for offline use, the downloaded content is removed and
        /// LastTouched is cleared so Clean no longer counts it. Drawing IDs from those files are
        /// then removed from BIM in one call.
        /// </summary>
        public void Remove(List<APP_FileStoreFile> files)
        {
            var drawingIDs = new List<int>();
            foreach (APP_FileStoreFile file in files)
            {
                //Don't delete files when they are already marked as offline
                if (!IsSelectedForOffline(file))
                {
                    if (file.DrawingID.HasValue)
                    {
                        drawingIDs.Add(file.DrawingID.Value);
                    }
                    DataCache.Instance.Remove(file.GetURL());
                    UpdateLastTouched(file, null);
                }
            }
            if (drawingIDs.Any())
            {
                ProjectCache.Instance.Bim.RemoveOfflineDrawings(drawingIDs);
            }
        }

        /// <summary>
        /// Reads the offline selection from project settings. Folder types are keyed by AreaFileID,
        /// and distribution lists and version sets by tuple, where Item2 is used as the AreaFileID.
        /// Other types throw.
        /// </summary>
        private IEnumerable<APP_FileStoreFileReference> GetSelectedOfflineFiles(APP_FileStoreFolderTypeEnum type)
        {
            List<int> areaFileIDs;
            switch (type)
            {
                case APP_FileStoreFolderTypeEnum.Files:
                case APP_FileStoreFolderTypeEnum.PublishedFiles:
                case APP_FileStoreFolderTypeEnum.SharedFiles:
                    areaFileIDs = ProjectCache.Instance.Settings.GetOfflineFileStoreAreaFileIDs(type);
                    break;
                case APP_FileStoreFolderTypeEnum.DistributionList:
                case APP_FileStoreFolderTypeEnum.VersionSet:
                    areaFileIDs =
                        ProjectCache.Instance.Settings.GetOfflineFileStoreListFiles(type).Select(f => f.Item2).ToList();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type));
            }
            return Database.Execute(db =>
                                    {
                                        TableQuery<FileEntry> files =
                                            db.Table<FileEntry>()
                                              .Where(f => f.FolderType == (int) type && areaFileIDs.Contains(f.AreaFileID));
                                        if (files == null)
                                        {
                                            return null;
                                        }
                                        // The result carries revision IDs so callers can match a
                                        // specific revision, not just a file.
                                        return files.Select(f => new APP_FileStoreFileReference()
                                                                 {
                                                                     AreaFileID = f.AreaFileID,
                                                                     AreaFileRevisionID = f.AreaFileRevisionsID
                                                                 });
                                    });
        }

        /// <summary>
        /// A file that appears in the BIM drawing mappings counts as selected immediately.
        /// Otherwise, each folder type enabled on the current project is checked for an explicit
        /// selection of this exact revision, or for a folder-level selection whose cached copy has
        /// the same revision and is still downloaded.
        /// </summary>
        private bool IsSelectedForOffline(APP_FileStoreFile file)
        {
            //Drawing files are handled specially
            if (file.DrawingID.HasValue && ProjectCache.Instance.Bim.DrawingFileMappings?.Any(d => d.DrawingID == file.DrawingID.Value) == true)
            {
                return true;
            }

            ProjectItem project = UserCache.Instance.ProjectItemCache.CurrentProject;
            return new List<(bool enabled, APP_FileStoreFolderTypeEnum type)>
                   {
                       (project.FilesEnabled, APP_FileStoreFolderTypeEnum.Files),
                       (project.PublishedFilesEnabled, APP_FileStoreFolderTypeEnum.PublishedFiles),
                       (project.SharedFilesEnabled, APP_FileStoreFolderTypeEnum.SharedFiles),
                       (project.DistributionListsEnabled, APP_FileStoreFolderTypeEnum.DistributionList),
                       (project.VersionSetsEnabled, APP_FileStoreFolderTypeEnum.VersionSet)
                   }
                   //Get Folder Types
                   .Where(item => item.enabled)
                   .Any(item =>
                        {
                            //This file is explicitly selected
                            if (GetSelectedOfflineFiles(item.type).Any(f => f.AreaFileRevisionID == file.AreaFileRevisionID))
                            {
                                return true;
                            }
                            //The file is contained in a folder which is selected
                            if (FileOfflineManager.IsTransitivelySelectedForOffline(file, item.type))
                            {
                                //The actual file is in the cache, and still downloaded
                                APP_FileStoreFile actualFile = ProjectCache.Instance.GetFileStoreFileCache(ProjectID)
                                                                           .Get(file.AreaFileID, item.type);
                                // A folder-level selection does not protect a file whose cached
                                // row holds a different revision, for example revision 11 cached
                                // when revision 12 is passed in.
                                if (actualFile != null && actualFile.AreaFileRevisionID == file.AreaFileRevisionID && DataCache.Instance.Contains(actualFile.GetURL()))
                                {
                                    return true;
                                }
                            }
                            return false;
                        });
        }

        /// <summary>
        /// Collects the files in the folder IDs returned by GetSubFolderIDs and passes them to
        /// Remove, so offline-selected files are still kept.
        /// </summary>
        public void Remove(APP_FileStoreFolder folder)
        {
            APP_FileStoreFolderTypeEnum type = folder.FolderType;
            List<int> subFolders = ProjectCache.Instance.GetFileStoreFolderCache(type).GetSubFolderIDs(folder.ID, true, false);
            List<APP_FileStoreFile> deletableFiles = GetFilesFromFolders(subFolders, type);
            Remove(deletableFiles);
        }

        /// <summary>
        /// Does nothing when no row exists for this exact revision.
        /// </summary>
        private void UpdateLastTouched(APP_FileStoreFile file, DateTime? date)
        {
            FileEntry existingEntry = GetEntry(file);
            if (existingEntry != null)
            {
                Database.Execute(db =>
                {
                    existingEntry.LastTouched = date;
                    db.Update(existingEntry);
                });
            }
        }

        /// <summary>
        /// Does not compare revisions, so it returns true whenever the first cached row for this
        /// AreaFileID and type has downloaded content, even if that row is the same revision.
        /// </summary>
        public bool HasOldVersion(APP_FileStoreFile file)
        {
            FileEntry oldFile = Database.Execute(db => db.Table<FileEntry>()
                                                         .FirstOrDefault(
                                                             f =>
                                                                 f.AreaFileID == file.AreaFileID &&
                                                                 f.FolderType == (int) file.FolderType));
            return oldFile != null && DataCache.Instance.Contains(oldFile.Data.GetURL());
        }

        /// <summary>
        /// Walks rows with a LastTouched value from newest to oldest, counting only files not
        /// selected for offline use. From the tenth such file on, content is evicted and the
        /// timestamp cleared. For example, 12 unselected touched files keep the nine newest and
        /// evict three.
        /// </summary>
        public void Clean()
        {
            int count = 0;
            int max = 10;
            foreach (FileEntry file in Database.Execute(db => db.Table<FileEntry>()
                                                               .Where(f => f.LastTouched != null)
                                                               .OrderByDescending(file => file.LastTouched)))
            {
                if (!IsSelectedForOffline(file.Data))
                {
                    count++;
                    if (count >= max)
                    {
                        DataCache.Instance.Remove(file.Data.GetURL());
                        UpdateLastTouched(file.Data, null);
                    }
                }
            }
        }

        /// <summary>
        /// Each filter has one row whose Data lists the AreaFileIDs in the filter; the
        /// parameterless constructor lets SQLite create instances when reading rows.
        /// </summary>
        private class FileStoreCustomFilterFileEntry : CacheEntry<CustomFilterFileList>
        {
            public int FilterID { get; set; }

            public FileStoreCustomFilterFileEntry()
            {
            }

            public FileStoreCustomFilterFileEntry(List<APP_FileStoreFile> files, int filterID)
            {
                FilterID = filterID;
                // IDs are taken in the order of the files list, and the full file data stays in
                // FileEntry rows.
                Data = new CustomFilterFileList(files.Select(file => file.AreaFileID).ToList());
            }
        }

        /// <summary>
        /// Payload of a filter row: only file IDs, so the file details must come from FileEntry
        /// rows.
        /// </summary>
        private class CustomFilterFileList
        {
            public List<int> FileIDs { get; set; }

            public CustomFilterFileList()
            {
            }

            public CustomFilterFileList(List<int> fileIDs)
            {
                FileIDs = fileIDs;
            }
        }
    }
}
