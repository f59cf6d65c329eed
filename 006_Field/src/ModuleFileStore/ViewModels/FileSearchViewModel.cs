/*
 * Searches file-store files, and for file-folder types also folders, that match the query, and
 * shows them with a footer that counts what was found. When online, files come from the web
 * service; when offline, they come from the project's file cache and a note says the results are
 * limited. A query that is blank or shorter than MinimumNumberOfCharacters shows saved search
 * history filtered by that text instead. StartSearch resets state before UpdateSearch runs;
 * SaveToSearchHistory records accepted queries. The FileOfflineManager.Changed subscription made
 * in the constructor refreshes item statuses and is removed in DisposeViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Service;

namespace Field.ModuleFileStore.ViewModels
{
	internal class FileSearchViewModel : Common.ViewModels.ViewModelBase
	{
		public const int MinimumNumberOfCharacters = 3;
		public string Query { get; set; }
		public APP_FileStoreFolderTypeEnum FolderType { get; private set; }
		public int ContainerID { get; private set; }
		public string ContainerName { get; set; }
		public enum FolderMode
		{
			ThisFolder,
			AllFolders,
		}
		public FolderMode Mode { get; set; }
		private List<FileStoreListItem> _Results;
		public List<FileStoreListItem> Results
		{
			get { return _Results; }
			set { _Results = value; OnPropertyChanged("Results"); }
		}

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
		private List<APP_FileStoreFile> Files;
		private List<APP_FileStoreFolder> Folders;
		/// <summary>
		/// Needs a non-blank query at least 3 characters long; for example "ab" is rejected and
		/// history is shown instead, while "abc" starts a real search.
		/// </summary>
		public bool ValidSearchQuery { get { return !string.IsNullOrWhiteSpace(this.Query) && !(this.Query.Length < MinimumNumberOfCharacters); } }

		public FileSearchViewModel(APP_FileStoreFolderTypeEnum folderType, int containerID, string containerName)
		{
			this.FolderType = folderType;
			this.ContainerID = containerID;
			this.ContainerName = containerName;
			this.StartSearch();
			FileOfflineManager.Instance.Changed += FileOfflineManager_Changed;
		}

		/// <summary>
		/// Fills Files and Folders with empty lists so UpdateSearch, the footer counts and
		/// GetGalleryItems never see null, even before any search completes.
		/// </summary>
		public void StartSearch()
		{
			this.IsBusy = true;
			this.Results = new List<FileStoreListItem>();
			this.Files = new List<APP_FileStoreFile>();
			this.Folders = new List<APP_FileStoreFolder>();
			this.FooterText = L.T("Searching...");
			this.FooterDetailText = null;

			if (!this.ValidSearchQuery)
				this.ShowSearchHistory();
		}
		/// <summary>
		/// If the web call throws, only the footer changes to an error and the previous Results
		/// stay on screen. Exceptions after that point are not caught here.
		/// </summary>
		public async void UpdateSearch()
		{
			if (!this.ValidSearchQuery)
			{
				this.ShowSearchHistory();
				return;
			}
			if (DependencyServiceFactory.AppUtils.IsInternetAvailable())
			{
				this.IsBusy = true;
				this.FooterText = L.T("Searching...");
				// The offline branch sets FooterDetailText, so clearing it here stops an old
				// offline note from staying on screen after going online.
				this.FooterDetailText = null;

				try
				{
					this.Files = (await Field.Services.WS.Field.FileStoreSearch3Async(this.Query, this.FolderType, this.ContainerID, this.Mode == FolderMode.ThisFolder, true)).Value.Files;
				}
				catch (Exception)
				{
					this.IsBusy = false;
					this.FooterText = L.T("An error occurred");
					return;
				}
			}
			else
			{
				this.FooterDetailText = L.T("The results are limited. Connect to the internet to get all results.");
				// The cached store is shared, so FolderType and ContainerID are set on it
				// immediately before GetSearchResults, which searches within that container.
				var store = ProjectCache.Instance.GetFileStoreFileCache(this.ProjectID);
				store.FolderType = this.FolderType;
				store.ContainerID = this.ContainerID;
				this.Files = store.GetSearchResults(this.Query, this.Mode == FolderMode.ThisFolder);
			}

			var files = this.Files.Select((APP_FileStoreFile file) =>
			{
				return CreateFileItem(file, this.FolderType);
			}).ToList();

			// Folders are only searched for file-folder types; for other types Folders keeps the
			// empty list from StartSearch, so folders_count is 0.
			if (this.FolderType.IsFileFolder())
			{
				// Passing ContainerID limits the folder search to this folder; null searches every
				// folder.
				var searchSubFolders = this.Mode == FolderMode.ThisFolder ? (int?)this.ContainerID : null;
				var store = ProjectCache.Instance.GetFileStoreFolderCache(this.FolderType);
				this.Folders = store.GetSearchResults(this.Query, searchSubFolders);
				// Folder items are appended after the file items, so files are listed first.
				files.AddRange(this.Folders.Select((APP_FileStoreFolder folder) => {
					return FileStoreListItem.From(folder, this.FolderType);
				}));
			}

			this.Results = files;
			this.IsBusy = false;

			var files_count = this.Files.Count;
			var folders_count = this.Folders.Count;
			// Each count of zero passes null instead of text; for example 2 folders and 0 files
			// passes "2 folders" and null.
			if (this.Results.Any())
			{
				this.FooterText = CalbedexUtil.Join(", ",
					folders_count > 0 ? Language.TranslateNumber(folders_count, "1 folder", "{0} folders") : null,
					files_count > 0 ? Language.TranslateNumber(files_count, "1 file", "{0} files") : null
				);
			}
			else
			{
				this.FooterText = L.T("No results");
			}
		}
		private void ShowSearchHistory()
		{
			// The stored history can be null, so an empty list is used and no results are shown.
			var history = ProjectCache.Instance.Settings.FileStoreSearchHistory ?? new List<string>();
			if (this.Query?.Length > 0)
			{
				// Case-insensitive substring filter; null entries in the history never match and
				// are dropped.
				history = history.Where((string h) => h?.ToLower().Contains(this.Query.ToLower()) ?? false).ToList();
			}
			this.Results = history.Select(CreateHistoryItem).ToList();
			this.IsBusy = false;
			this.FooterText = null;
		}

		public void SaveToSearchHistory()
		{
			if (!this.ValidSearchQuery)
				return;

			// Removes earlier entries that differ only in case, puts the trimmed query first and
			// keeps 20 entries. Example: history ["Plan", "road"] with query " plan " becomes
			// ["plan", "road"].
			var history = ProjectCache.Instance.Settings.FileStoreSearchHistory ?? new List<string>();
			var query = this.Query.Trim();
			history.RemoveAll((string q) => q.ToLower() == query.ToLower());
			history.Insert(0, query);
			ProjectCache.Instance.Settings.FileStoreSearchHistory = history.Take(20).ToList();
			ProjectCache.Instance.Settings.Save();
		}

		public List<Common.ViewModels.GalleryItem> GetGalleryItems()
		{
			return FileStoreUtilities.GetGalleryItems(this.Files);
		}

		private void FileOfflineManager_Changed(object sender, int? e)
		{
			this.UpdateStatus();
		}

		private void UpdateStatus()
		{
			if (this.Results != null)
			{
				foreach (var item in this.Results)
				{
					item.UpdateStatus();
				}
			}
		}

		protected override void DisposeViewModel()
		{
			base.DisposeViewModel();
			FileOfflineManager.Instance.Changed -= FileOfflineManager_Changed;
		}

		/// <summary>
		/// Builds a list item from a file. For file-folder files the Detail is replaced by the name
		/// of the containing folder looked up in the cache for the given type, or null when that
		/// folder is not cached.
		/// </summary>
		public static FileStoreListItem CreateFileItem(APP_FileStoreFile file, APP_FileStoreFolderTypeEnum type)
		{
			var item = new FileStoreListItem()
			{
				Text = file.Filename,
				Description = file.Description,
				Detail = file.Detail,
				Icon = file.GetIcon(),
				Data = file,
				FolderType = type,
			};

			if (file.FolderType.IsFileFolder())
			{
				var folder = ProjectCache.Instance.GetFileStoreFolderCache(type).GetFolder(file.FolderID);
				item.Detail = folder?.GetName();
			}

			item.UpdateStatus();
			return item;
		}

		/// <summary>
		/// Data holds the query string itself, not a file, which sets history rows apart from file
		/// rows.
		/// </summary>
		public static FileStoreListItem CreateHistoryItem(string s)
		{
			return new FileStoreListItem()
			{
				Text = s,
				Data = s,
				Icon = "History.png",
			};
		}
	}
}
