/*
 * View model for one version set's folder, listing the files held in that set's file cache from
 * ProjectCache. The constructor subscribes to the cache's CacheChanged event and to the offline
 * manager's Changed event, then starts a background Update. Cache changes rebuild the list items
 * through SetListData. Offline changes refresh the footer through UpdateStatus. ToggleOffline adds
 * every file in the set for offline use, or removes every one. DisposeViewModel detaches both
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Xamarin.Forms;

namespace Field.ModuleFileStore.ViewModels
{
  class VersionSetFolderViewModel : FolderViewModelBase
  {
    FileCache cache;

    public APP_VersionSet VersionSet { get; set; }
    public override bool ShowOfflineButton => true;
    /// <summary>
    /// True only when the cache has at least one file and every file is selected. An empty or
    /// unloaded cache counts as not selected, so ToggleOffline then takes the add branch.
    /// </summary>
    public override bool IsSelectedForOffline => this.cache?.Files?.Any() == true &&
      this.cache?.Files?.All(FileOfflineManager.Instance.IsSelected) == true;

    public override bool ChangeOfflineStatusEnabled => true;

    public override APP_FileStoreFolderTypeEnum FolderType => APP_FileStoreFolderTypeEnum.VersionSet;
    public override int? ContainerID => this.VersionSet?.ID;

    public override string ContainerName => this.VersionSet?.Name;
    public override string Description => $"DistributionList={this.VersionSet?.Name} ({this.VersionSet?.ID})";

    public override List<Common.ViewModels.GalleryItem> GalleryItems => FileStoreUtilities.GetGalleryItems(this.cache);

    /// <summary>
    /// Number of list items built by SetListData, which UpdateBusy shows in the footer.
    /// </summary>
    int fileCount = 0;

    public VersionSetFolderViewModel(APP_VersionSet versionSet)
    {
      this.VersionSet = versionSet;

      this.PageTitle = versionSet.Name;

      // A version set whose ID is zero or below switches the view to local search.
      this.UseLocalSearch = versionSet.ID <= 0;

      // The handler is attached before Update(true) starts the background load, so a change raised
      // by that load reaches CacheChanged.
      this.cache = ProjectCache.Instance.GetFileStoreFileCache(this.ProjectID, this.VersionSet);
      this.cache.CacheChanged += this.CacheChanged;

      this.Update(true);

      // If the cache already holds data, the list is filled at once instead of waiting for the
      // next CacheChanged.
      if (this.cache.DataLoaded == true)
        this.SetListData();

      this.UpdateBusy();

      FileOfflineManager.Instance.Changed += this.Offline_Changed;
    }

    void Offline_Changed(object sender, int? e) => this.UpdateStatus();

    void UpdateBusy()
    {
      this.NoData = this.cache?.Files?.Any() != true;
      this.UpdateNoData(this.cache, true, L.T("No files"), null, true);
      this.FooterDetailText = null;
      this.FooterText = null;
      // While the cache is updating, the footer shows "Updating...". Otherwise it shows the count,
      // so a fileCount of 3 becomes "3 files" and 1 becomes "1 file".
      if (this.cache?.Updating == true)
      {
        this.FooterText = L.T("Updating") + "...";
      }
      else
      {
        this.FooterText = Language.TranslateNumber(this.fileCount, "1 file", "{0} files");
      }
    }

    public override void UpdateStatus()
    {
      base.UpdateStatus();
      // With no active search the footer is left untouched. Otherwise the count of searched
      // ungrouped items replaces it.
      if (this.SearchedItems == null)
        return;

      this.FooterDetailText = null;
      this.FooterText = null;

      this.FooterText = Language.TranslateNumber(SearchedUngroupedItems.Count, "1 file", "{0} files");
    }

    void CacheChanged(object sender, EventArgs e)
    {
      this.UpdateBusy();
      this.SetListData();
    }

    void SetListData()
    {
      var data = new List<FileStoreListItem>();

      if (this.cache?.Files?.Any() == true)
      {
        this.cache.UpdateDetails();

        data = this.cache.Files
          ?.Select(file => FileStoreListItem.From(file, APP_FileStoreFolderTypeEnum.VersionSet))
          .ToList();

        this.fileCount = data?.Count ?? 0;
      }

      // When the cache has no files, an empty list is passed, which replaces any items shown
      // before.
      this.SetCollectionFromList(data);
      this.UpdateBusy();
    }


    public override void ToggleOffline()
    {
      // The direction follows the whole set. If any file is unselected, all files are added,
      // including those already selected. If all are selected, all are removed.
      if (this.IsSelectedForOffline == false)
      {
        this.cache.Files?.ForEach(FileOfflineManager.Instance.Add);
        Analytics.TrackEvent("VersionSetFolder", "Download", "FolderPage");
      }
      else
      {
        this.cache.Files?.ForEach(f => FileOfflineManager.Instance.Remove(f, false));
        Analytics.TrackEvent("VersionSetFolder", "RemoveFromDevice", "FolderPage");
      }
    }

    public override void Update(bool loadFromCache, bool resetOffline = false)
    {
      if (IsBusy)
        return;

      // The cache update runs off the UI thread. UpdateBusy is sent back to the main thread
      // because it sets properties the page shows.
      System.Threading.Tasks.Task.Run(() =>
      {
        this.cache?.Update(loadFromCache, true);
        FileOfflineManager.Instance.Fire(resetOffline);

        Device.BeginInvokeOnMainThread(() => this.UpdateBusy());
      });
    }

    protected override void DisposeViewModel()
    {
      // The offline manager is a shared instance. Without this line, its Changed event would keep
      // calling into this view model.
      this.cache.CacheChanged -= this.CacheChanged;
      FileOfflineManager.Instance.Changed -= this.Offline_Changed;
    }
  }
}
