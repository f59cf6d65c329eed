/*
 * Shows one file-store folder as grouped list sections: an optional "Filters" entry at the root,
 * then subfolders from a FolderCache, then files from a FileCache. The constructor resolves the
 * folder, subscribes to cache and offline events and starts a background Update. A FolderCache
 * change runs SetFolderData, which creates the FileCache once; FileCache changes rebuild the list
 * through SetListData. UpdateBusy and SetStatusText keep the no-data state and the footer text in
 * step with both caches and the searched groups. FolderViewModelBase supplies the footer
 * properties, refresh commands and search matching that folder and search pages share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.DependencyServices;
using Common.Messages;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Field.Views;
using Xamarin.Forms;

namespace Field.ModuleFileStore.ViewModels
{
	internal class FolderViewModel : FolderViewModelBase
	{
		public APP_FileStoreFolder Folder { get; set; }
		public APP_FileStoreFolderTypeEnum Type { get; }
		private FolderCache FolderCache;
		private FileCache FileCache;
		private int fileCount = 0;
		private int folderCount = 0;

		public override bool IsSelectedForOffline => this.Folder != null && FileOfflineManager.Instance.IsSelected(this.Folder, true);

		/// <summary>
		/// Hidden at the root and for a null folder or an ID of 0 or less, because a null ID
		/// compared with 0 gives false.
		/// </summary>
		public override bool ShowOfflineButton => !this.IsRoot && this.Folder?.ID > 0;

		public override bool ChangeOfflineStatusEnabled => this.Folder != null && !FileOfflineManager.IsTransitivelySelectedForOffline(this.Folder);

		public override APP_FileStoreFolderTypeEnum FolderType => this.Type;
		/// <summary>
		/// Falls back to 0 when there is no folder, so this override never returns null.
		/// </summary>
		public override int? ContainerID => this.Folder?.ID ?? 0;
		public override string ContainerName => this.Folder?.GetName(this.FolderType);

		public override string Description => $"Folder={this.Folder?.Name} ID={this.Folder?.ID} Type={this.Type}";

		public override List<Common.ViewModels.GalleryItem> GalleryItems => FileStoreUtilities.GetGalleryItems(this.FileCache);

		private string NoAccessText => this.Folder?.CanReadFiles == false
			? L.T("You do not have access to the files in this folder.")
			: null;

		public FolderViewModel(APP_FileStoreFolderTypeEnum type, int? folderID, APP_FileStoreFolder folder = null)
		{
			this.Type = type;
			this.FolderCache = ProjectCache.Instance.GetFileStoreFolderCache(type);
			// A given folderID takes precedence over the folder argument; when neither is given,
			// the root folder is used. GetFolder can return null, and then IsRoot becomes true.
			this.Folder = (folderID != null) ? this.FolderCache.GetFolder((int)folderID) : (folder ?? this.FolderCache.RootFolder);
			this.UseLocalSearch = this.ContainerID <= 0 && !FolderType.IsFileFolder();
			// Must be set before SetPageTitle, which picks the title according to IsRoot.
			this.IsRoot = this.Folder == null || this.Folder.ID == this.FolderCache.RootFolder?.ID;
			this.GroupItems = true;
			this.SetPageTitle();

			this.FolderCache.CacheChanged += FolderCache_CacheChanged;
			this.FolderCache.Failed += FolderCache_Failed;
			this.Update(true);

			// When the folder cache is already loaded, the list is built at once instead of
			// waiting for a CacheChanged event.
			if (this.FolderCache.DataLoaded)
				this.SetFolderData();

			this.UpdateBusy();

			FileOfflineManager.Instance.Changed += Offline_Changed;
		}

		private void SetPageTitle()
		{
			var title = this.Folder.GetName(this.FolderType);
			if (this.Folder != null && !this.IsRoot)
				title = this.Folder.Name;

			// Only the root of a file-folder type shows the endpoint in parentheses after its
			// name.
			if (this.IsRoot && !string.IsNullOrEmpty(UserData.EndPoint) && this.Type.IsFileFolder())
				title += " (" + UserData.EndPoint + ")";

			this.PageTitle = title;
		}

		private void Offline_Changed(object sender, int? e)
		{
			this.UpdateStatus();
		}

		/// <summary>
		/// The footer is left alone until search results exist, because SetStatusText reads the
		/// searched groups.
		/// </summary>
		public override void UpdateStatus()
		{
			base.UpdateStatus();
			if (this.SearchedItems == null)
				return;
			SetStatusText();
		}

		public override void ToggleOffline()
		{
			if (this.Folder != null)
			{
				if (this.IsSelectedForOffline)
				{
					FileOfflineManager.Instance.Remove(this.Folder, false);
					Analytics.TrackEvent("FileFolder", "RemoveFromDevice", "FolderPage");
				}
				else
				{
					FileOfflineManager.Instance.Add(this.Folder);
					Analytics.TrackEvent("FileFolder", "Download", "FolderPage");
				}
			}
		}

		public override bool CanAddFile()
		{
			if (this.Folder == null)
				return false;

			if (!this.Folder.CanWriteFiles)
			{
				this.Navigation.DisplayAlert(L.T("No permissions"), L.T("You do not have permissions to add files to this folder. Ask your project administrator to gain access."), L.T("OK"));
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Does nothing while busy. Both caches update on a worker thread, and UpdateBusy then runs
		/// on the main thread. FileCache is still null before folder data arrives, so only the
		/// folder cache updates then. resetOffline is true when called from pull-to-refresh.
		/// </summary>
		public override void Update(bool loadFromCache, bool resetOffline = false)
		{
			if (this.IsBusy)
				return;

			Task.Run(() =>
			{
				this.FolderCache.Update(loadFromCache, true);
				this.FileCache?.Update(loadFromCache, true);
				FileOfflineManager.Instance.Fire(resetOffline);
				Device.BeginInvokeOnMainThread(() => this.UpdateBusy());
			});
		}

		private void FileCache_CacheChanged(object sender, EventArgs e)
		{
			this.UpdateBusy();
			this.SetListData();
		}

		/// <summary>
		/// Falls back to the root when no folder was resolved. The null check creates FileCache and
		/// subscribes to it only once, however often the folder cache changes.
		/// </summary>
		private void SetFolderData()
		{
			if (this.Folder == null)
				this.Folder = this.FolderCache.RootFolder;
			if (!this.IsRoot)
				this.PageTitle = this.Folder?.Name;

			if (this.FileCache == null && this.Folder != null)
			{
				this.FileCache = ProjectCache.Instance.GetFileStoreFileCache(this.ProjectID, this.Folder);
				this.FileCache.CacheChanged += FileCache_CacheChanged;
				this.FileCache.Update(true, true);
			}

			this.UpdateBusy();
			this.SetListData();
		}
		/// <summary>
		/// Rebuilds every group from scratch in a fixed order: filters, folders, files. On Android,
		/// empty "Folders" and "Files" groups are still added with their headers.
		/// </summary>
		private void SetListData()
		{
			var ItemGroups = new ObservableCollection<Common.ViewModels.ViewModelSearchable<FileStoreListItem>.ItemGroup>();

			// Add Filter button at the top.
			if (this.IsRoot && (this.FolderCache?.CustomFilterFolders?.Any() ?? false))
			{
				var FilterGroup = new Common.ViewModels.ViewModelSearchable<FileStoreListItem>.ItemGroup(new FileStoreListItem() {
					Text = L.T("Filters"),
					Icon = FileStoreUtilities.GetFilterIcon(),
					IconTintColor = FileStoreUtilities.GetFilterIconTintColor(),
					Data = "CUSTOMFILTERFOLDER",
				}.LYield());

				ItemGroups.Add(FilterGroup);
			}

			// Add folders below.
			if ((this.IsRoot || this.Folder != null) && this.FolderCache.HasSubFolders(this.Folder))
			{
				var subFolders = this.FolderCache.GetSubFolders(this.Folder, false, false);
				var folderItems = subFolders.Select((APP_FileStoreFolder file) =>
				{
					return FileStoreListItem.From(file, this.Type);
				}).ToList();
				var folderGroup = new Common.ViewModels.ViewModelSearchable<FileStoreListItem>.ItemGroup(folderItems)
				{
					Name = L.T("Folders")
				};
				ItemGroups.Add(folderGroup);
				// These counts only last until SetStatusText recomputes them from the searched
				// groups.
				this.folderCount = folderItems?.Count ?? 0;
			}
			else
				if (Device.RuntimePlatform == Device.Android)
				ItemGroups.Add(new Common.ViewModels.ViewModelSearchable<FileStoreListItem>.ItemGroup()
				{
					Name = L.T("Folders"),
				});

			// Add files below.
			if ((this.Folder?.CanReadFiles ?? false) && (this.FileCache?.Files?.Any() ?? false))
			{
				// File details are refreshed before the items are built from the file list.
				this.FileCache.UpdateDetails();
				var subFolders = this.FileCache.Files;
				var folderItems = subFolders.Select((APP_FileStoreFile file) => 
				{
					return FileStoreListItem.From(file, this.Type);
				}).ToList();
				var folderGroup = new Common.ViewModels.ViewModelSearchable<FileStoreListItem>.ItemGroup(folderItems)
				{
					Name = L.T("Files")
				};
				this.fileCount = folderItems?.Count ?? 0;
				ItemGroups.Add(folderGroup);
			}
			else
				if (Device.RuntimePlatform == Device.Android)
				ItemGroups.Add(new Common.ViewModels.ViewModelSearchable<FileStoreListItem>.ItemGroup()
				{
					Name = L.T("Files"),
				});

			this.GroupedItems = ItemGroups;
			this.UpdateBusy();
		}

		private void UpdateBusy()
		{
			// No data means there is no folder, or the folder has neither files nor subfolders.
			this.NoData = (this.Folder == null || (!(this.FileCache?.Files?.Any() ?? false) && !this.FolderCache.HasSubFolders(this.Folder)));
			this.UpdateNoData(
				new List<ICache>() { this.FileCache, this.FolderCache },
				true,
				L.T("No files"),
				this.NoAccessText,
				true);

			// While either cache is updating, the footer shows "Updating..." instead of counts.
			if ((this.FileCache?.Updating ?? false) || (this.FolderCache?.Updating ?? false))
			{
				this.FooterText = L.T("Updating") + "...";
				this.FooterDetailText = null;
			}
			else
			{
				this.SetStatusText();
			}
		}

		private void SetStatusText()
		{
			// One group is counted as folders or files according to its name. Two groups are read
			// as folders first, then files, for example Folders(4) and Files(7) give "4 folders, 7
			// files". Any other group count keeps the counts from SetListData.
			if (this.SearchedGroupedItems?.Count == 1)
			{
				if (this.SearchedGroupedItems[0].Name == L.T("Folders"))
				{
					this.folderCount = this.SearchedGroupedItems[0].Count;
					this.fileCount = 0;
				}
				else
				{
					this.folderCount = 0;
					this.fileCount = this.SearchedGroupedItems[0].Count;
				}
			}
			else if (this.SearchedGroupedItems?.Count == 2)
			{
				this.folderCount = this.SearchedGroupedItems[0].Count;
				this.fileCount = this.SearchedGroupedItems[1].Count;
			}

			this.FooterText = CalbedexUtil.Join(", ",
					this.folderCount > 0 ? Language.TranslateNumber(this.folderCount, "1 folder", "{0} folders") : null,
					this.fileCount > 0 ? Language.TranslateNumber(this.fileCount, "1 file", "{0} files") : null
				);


			this.FooterDetailText = this.NoAccessText;
		}

		private void FolderCache_CacheChanged(object sender, EventArgs e)
		{
			this.SetFolderData();
		}

		private void FolderCache_Failed(object sender, EventArgs e)
		{
			this.UpdateBusy();
		}

		protected override void DisposeViewModel()
		{
			this.FolderCache.CacheChanged -= FolderCache_CacheChanged;
			this.FolderCache.Failed -= FolderCache_Failed;
			if (this.FileCache != null)
				this.FileCache.CacheChanged -= FileCache_CacheChanged;
			FileOfflineManager.Instance.Changed -= Offline_Changed;
		}
	}

	/// <summary>
	/// A ViewModel for an item list of files and folders, used both on folder pages and search pages.
	/// </summary>
	public abstract class FolderViewModelBase : Common.ViewModels.ViewModelSearchable<FileStoreListItem>
	{
		/// <summary>
		/// Footer text shown under the list; FolderViewModel sets it to counts or "Updating...".
		/// </summary>
		private string _FooterText;
		public string FooterText
		{
			get { return _FooterText; }
			set { _FooterText = value; OnPropertyChanged("FooterText"); }
		}
		private string _FooterDetailText;
		public string FooterDetailText
		{
			get { return _FooterDetailText; }
			set { _FooterDetailText = value; OnPropertyChanged("FooterDetailText"); }
		}
		
		private bool _UseLocalSearch;
		public bool UseLocalSearch
		{
			get { return _UseLocalSearch; }
			set { _UseLocalSearch = value; OnPropertyChanged("UseLocalSearch"); }
		}
		public bool IsRoot { get; protected set; }

		/// <summary>
		/// The refresh button reloads without using the cache, and pull-to-refresh also resets
		/// offline state. Listening to its own PropertyChanged lets statuses be refreshed whenever
		/// the search results change.
		/// </summary>
		public FolderViewModelBase()
		{
			this.PullToRefreshCommand = new Xamarin.Forms.Command(this.ExecutePullToRefresh);
			this.RefreshCommand = new ClickCommand(() => this.Update(false));
			this.PropertyChanged += OnPropertyChanged;
		}

		public abstract APP_FileStoreFolderTypeEnum FolderType { get; }
		public abstract string Description { get; }
		public abstract void Update(bool loadFromCache, bool resetOffline = false);

		public virtual bool IsSelectedForOffline => false;
		public virtual bool ShowOfflineButton => false;
		/// <summary>
		/// Requires the Files folder type and both write and upload rights on the current project.
		/// </summary>
		public virtual bool ShowAddFilesButton =>
			this.FolderType == APP_FileStoreFolderTypeEnum.Files &&
			UserCache.Instance.ProjectItemCache.CurrentProject.CanWriteBoxFiles &&
			UserCache.Instance.ProjectItemCache.CurrentProject.CanUploadBoxFiles;

		public virtual bool ChangeOfflineStatusEnabled => false;
		public virtual int? ContainerID => null;
		public virtual string ContainerName => null;
		public virtual List<Common.ViewModels.GalleryItem> GalleryItems => null;
		public virtual bool ShowRefreshButton => true;

		public virtual void UpdateStatus()
		{
			this.UpdateItems((FileStoreListItem item) =>
			{
				item.UpdateStatus();
			});
		}

		public virtual bool CanAddFile()
		{
			return false;
		}

		public virtual void ToggleOffline()
		{
		}

		private void ExecutePullToRefresh()
		{
			this.IsPullingToRefresh = true;
			Update(false, true);
		}

		/// <summary>
		/// An item matches when the search words are found in its Text or Description.
		/// </summary>
		protected override bool IncludeItem(string searchString, FileStoreListItem storeListItem)
		{
			return CalbedexUtil.ContainsWords(searchString,
				storeListItem.Text,
				storeListItem.Description
			);
		}

		protected override string GetOrderByString(FileStoreListItem item)
		{
			// Items without text sort as an empty string rather than failing on null.
			return item?.Text ?? string.Empty;
		}

		/// <summary>
		/// When SearchedItems is replaced, the new items get their current offline status; a null
		/// result is skipped.
		/// </summary>
		private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs p)
		{
			switch (p.PropertyName)
			{
				case "SearchedItems":
					if (this.SearchedItems == null)
						return;
					this.UpdateStatus();
					break;
			}
		}

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();
			this.PropertyChanged -= OnPropertyChanged;
		}
	}
}
