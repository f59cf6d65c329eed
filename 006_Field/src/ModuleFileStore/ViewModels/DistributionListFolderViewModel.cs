/*
 * Shows the files of one distribution list as a folder page. The constructor gets a per-list
 * FileCache from ProjectCache and subscribes to its CacheChanged event and to
 * FileOfflineManager.Changed. It then starts a background refresh and fills the list at once if
 * the cache already holds data. Each cache change rebuilds the list items and then recomputes the
 * empty state and footer. Offline toggling adds or removes all cached files in FileOfflineManager,
 * and DisposeViewModel detaches both handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.DependencyServices;
using Common.ViewModels;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.ModuleFileStore.ViewModels
{
    internal class DistributionListFolderViewModel : FolderViewModelBase
    {
        /// <summary>
        /// Per-list file cache set in the constructor; list items, counts, offline state and
        /// gallery items are all read from it.
        /// </summary>
        private FileCache cache;

        /// <summary>
        /// Number of list items built by the last SetListData that found files; the footer shows it
        /// when the cache is not updating.
        /// </summary>
        private int fileCount;

        public APP_DistributionList DistributionList { get; set; }

        public override bool ShowOfflineButton => true;

        /// <summary>
        /// True only when the cache has at least one file and each one is selected in
        /// FileOfflineManager. An empty or null file list yields false, so ToggleOffline takes its
        /// add branch.
        /// </summary>
        public override bool IsSelectedForOffline => cache?.Files?.Any() == true &&
                                                     cache?.Files?.All(FileOfflineManager.Instance.IsSelected) ==
                                                     true;

        public override bool ChangeOfflineStatusEnabled => true;

        public override APP_FileStoreFolderTypeEnum FolderType => APP_FileStoreFolderTypeEnum.DistributionList;

        public override int? ContainerID => DistributionList?.ID;

        public override string ContainerName => DistributionList?.Name;

        /// <summary>
        /// For a list named Site with ID 7 this yields "DistributionList=Site (7)".
        /// </summary>
        public override string Description => "DistributionList=" + DistributionList?.Name + " (" +
                                              DistributionList?.ID + ")";

        public override List<GalleryItem> GalleryItems => FileStoreUtilities.GetGalleryItems(cache);

        public DistributionListFolderViewModel(APP_DistributionList distributionList)
        {
            DistributionList = distributionList;

            PageTitle = distributionList.Name;
            // Lists with an ID of zero or below use local search; positive IDs leave it off.
            UseLocalSearch = distributionList.ID <= 0;

            cache = ProjectCache.Instance.GetFileStoreFileCache(ProjectID, distributionList);
            cache.CacheChanged += CacheChanged;

            // The refresh runs on a background task, so the DataLoaded check below sees the state
            // from before it. The CacheChanged handler rebuilds the list whenever the cache raises
            // that event.
            Update(true);

            // Fills the list right away from data already loaded, instead of waiting for the
            // background refresh.
            if (cache.DataLoaded)
            {
                SetListData();
            }

            UpdateBusy();

            FileOfflineManager.Instance.Changed += Offline_Changed;
        }

        private void Offline_Changed(object sender, int? e)
        {
            UpdateStatus();
        }

        /// <summary>
        /// While the cache reports Updating the footer reads "Updating...". Otherwise it shows the
        /// count from the last SetListData, for example 3 gives "3 files".
        /// </summary>
        private void UpdateBusy()
        {
            NoData = !(cache?.Files?.Any() == true);

            UpdateNoData(cache, true, L.T("No files"), null, true);

            FooterDetailText = null;
            FooterText = null;

            if (cache?.Updating ?? false)
            {
                FooterText = L.T("Updating") + "...";
            }
            else
            {
                FooterText = Language.TranslateNumber(fileCount, "1 file", "{0} files");
            }
        }

        public override void UpdateStatus()
        {
            base.UpdateStatus();

            // When SearchedItems is null the footer set by UpdateBusy stays. Otherwise it shows
            // the number of matching ungrouped items instead.
            if (SearchedItems == null)
            {
                return;
            }

            FooterDetailText = null;
            FooterText = null;

            FooterText = Language.TranslateNumber(SearchedUngroupedItems.Count, "1 file", "{0} files");
        }

        /// <summary>
        /// Refreshes the footer first, then rebuilds the items, which calls UpdateBusy again with
        /// the new count.
        /// </summary>
        private void CacheChanged(object sender, EventArgs e)
        {
            UpdateBusy();
            SetListData();
        }

        private void SetListData()
        {
            List<FileStoreListItem> baseItems = new List<FileStoreListItem>();

            if (cache?.Files?.Any() == true)
            {
                cache.UpdateDetails();

                baseItems = cache.Files?.Select(file => FileStoreListItem.From(file, APP_FileStoreFolderTypeEnum.DistributionList)).ToList();

                fileCount = baseItems?.Count ?? 0;
            }

            // Passes an empty list when the cache has no files.
            SetCollectionFromList(baseItems);

            UpdateBusy();
        }

        public override void ToggleOffline()
        {
            // A partly selected folder counts as not selected, so pressing the button adds every
            // file; only a fully selected folder removes them.
            if (!IsSelectedForOffline)
            {
                cache.Files?.ForEach(FileOfflineManager.Instance.Add);
                Analytics.TrackEvent("DistributionListFolder", "Download", "FolderPage");
            }
            else
            {
                cache.Files?.ForEach(f =>
                {
                    FileOfflineManager.Instance.Remove(f, false);
                });

                Analytics.TrackEvent("DistributionListFolder", "RemoveFromDevice", "FolderPage");
            }
        }

        /// <summary>
        /// Skips the refresh while IsBusy is set. Otherwise the cache update and the offline
        /// manager call run on a worker thread, and UpdateBusy is posted back to the main thread
        /// because it sets properties the page shows.
        /// </summary>
        public override void Update(bool loadFromCache, bool resetOffline = false)
        {
            if (IsBusy)
            {
                return;
            }

            Task.Run(() =>
            {
                cache?.Update(loadFromCache, true);

                FileOfflineManager.Instance.Fire(resetOffline);

                Device.BeginInvokeOnMainThread(UpdateBusy);
            });
        }

        /// <summary>
        /// Detaches both handlers added in the constructor; until then the cache and the
        /// FileOfflineManager instance keep this view model reachable.
        /// </summary>
        protected override void DisposeViewModel()
        {
            cache.CacheChanged -= CacheChanged;
            FileOfflineManager.Instance.Changed -= Offline_Changed;
        }
    }
}
