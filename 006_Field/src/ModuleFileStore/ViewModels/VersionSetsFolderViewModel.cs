/*
 * Lists the project's version sets as folder entries. The cache comes from ProjectCache.
 * CacheChanged rebuilds the list items, and StatusChanged refreshes the footer and no-data state.
 * Each version set becomes a FileStoreListItem that carries the set itself in Data. Update reloads
 * the cache on a background task, and DisposeViewModel detaches both handlers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Utilities;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.Service;
using Xamarin.Forms;

namespace Field.ModuleFileStore.ViewModels
{
  class VersionSetsFolderViewModel : FolderViewModelBase
  {
    public override APP_FileStoreFolderTypeEnum FolderType => APP_FileStoreFolderTypeEnum.VersionSet;
    public override string Description => "VersionSets";

    /// <summary>
    /// Read from ProjectCache on every access rather than stored in a field.
    /// </summary>
    VersionSetCache Cache => ProjectCache.Instance.FileStoreVersionSets;

    int versionSetsCount = 0;

    public VersionSetsFolderViewModel()
    {
      this.Cache.CacheChanged += this.Cache_CacheChanged;
      this.Cache.StatusChanged += this.Cache_StatusChanged;

      this.PageTitle = L.T("Version sets");
      this.UseLocalSearch = true;

      this.Update(true);

      if (this.Cache.DataLoaded == true)
        this.SetListData();

      this.UpdateBusy();
    }

    void SetListData()
    {
      var data = this.Cache.VersionSets
        ?.Select(ToListItem)
        .ToList();

      // The count is 0 when the cache has no version set list.
      this.versionSetsCount = data?.Count ?? 0;

      this.SetCollectionFromList(data);
      this.UpdateBusy();
    }

    void UpdateBusy()
    {
      this.NoData = this.Cache?.VersionSets?.Any() != true;
      this.UpdateNoData(this.Cache, true, L.T("No version sets"), null, true);
      this.FooterDetailText = null;
      this.FooterText = null;
      if (this.Cache?.Updating == true)
      {
        this.FooterText = L.T("Updating") + "...";
      }
      else
      {
        // With zero version sets the footer stays null instead of showing a count. For example, 2
        // sets show "2 version sets".
        this.FooterText = this.versionSetsCount > 0 ? Language.TranslateNumber(this.versionSetsCount, "1 version set", "{0} version sets") : null;
      }
    }

    
    public override void Update(bool loadFromCache, bool resetOffline = false)
    {
      // Skipped while busy. Otherwise the cache reloads in the background and the footer is
      // refreshed on the main thread.
      if (IsBusy)
        return;

      System.Threading.Tasks.Task.Run(() =>
      {
        this.Cache.Update(loadFromCache, true, true);

        Device.BeginInvokeOnMainThread(() => this.UpdateBusy());
      });
    }

    protected override void DisposeViewModel()
    {
      this.Cache.CacheChanged -= this.Cache_CacheChanged;
      this.Cache.StatusChanged -= this.Cache_StatusChanged;
    }

    void Cache_CacheChanged(object sender, EventArgs eventArgs)
    {
      this.SetListData();
    }

    void Cache_StatusChanged(object sender, bool e)
    {
      this.UpdateBusy();
    }

    FileStoreListItem ToListItem(APP_VersionSet list)
    {
      // Data holds the APP_VersionSet itself, so a selected item carries the set it stands for.
      return new FileStoreListItem
      {
        Text = list.Name,
        Description = list.Description,
        Icon = "FileStoreVersionSet.png",
        Data = list,
        FolderType = APP_FileStoreFolderTypeEnum.VersionSet,
        IconTintColor = CalbedexColors.Gray
      };
    }
  }
}
