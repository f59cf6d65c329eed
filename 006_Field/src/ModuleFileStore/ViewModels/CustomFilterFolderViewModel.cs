/*
 * A view model for a file-store folder page that shows one of two things: at the root (null
 * filter), custom filters grouped by their filter folder; otherwise, the files matched by a single
 * custom filter. The constructor picks a folder cache for the root or a file cache for a filter,
 * subscribes to its events and starts a background refresh. Each cache change rebuilds the grouped
 * list and the footer, and offline-selection changes refresh only the status text.
 * DisposeViewModel detaches every handler the constructor attached.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Common.Caching;
using Common.Utilities;
using Common.Collections;
using Common.ViewModels;
using Field.Caching;
using Field.Service;

using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;

namespace Field.ModuleFileStore.ViewModels
{
	public class CustomFilterFolderViewModel : FolderViewModelBase
	{
		public const string CUSTOMFILTERFOLDER = "CUSTOMFILTERFOLDER";

		int FileCount;
		int FilterCount;

		FolderCache FolderCache;
		FileCache FileCache;

		public APP_FileStoreCustomFilter CustomFilter { get; }
		public APP_FileStoreFolderTypeEnum Type { get; }

		public override bool IsSelectedForOffline {
			// True only when the filter has at least one file and every file is selected for
			// offline use, so an empty filter or the root (no FileCache) gives false.
			get { return FileCache?.Files?.Any () == true && FileCache?.Files?.All (FileOfflineManager.Instance.IsSelected) == true; }
		}
		public override bool ShowOfflineButton => CustomFilter?.ViewID > 0;
		public override bool ChangeOfflineStatusEnabled => CustomFilter != null;
		public override APP_FileStoreFolderTypeEnum FolderType => Type;
		public override int? ContainerID => CustomFilter?.ViewID ?? 0;
		public override string ContainerName => CustomFilter?.Name;
		public override string Description => $"CustomFilter={CustomFilter?.Name} ViewID={CustomFilter?.ViewID} Type={Type}";

		public override List<GalleryItem> GalleryItems => FileStoreUtilities.GetGalleryItems (FileCache);

		public override bool ShowAddFilesButton => false;

		public CustomFilterFolderViewModel (APP_FileStoreFolderTypeEnum type, APP_FileStoreCustomFilter customFilter)
		{
			Type = type;
			CustomFilter = customFilter;
			// A null filter marks the root, where only FolderCache is set and FileCache stays
			// null, so every member null-checks whichever cache is unused.
			IsRoot = customFilter == null;

			GroupItems = true;
			OrderBy = SortType.Name;
			UseLocalSearch = true;

			if (IsRoot) {
				FolderCache = ProjectCache.Instance.GetFileStoreFolderCache (type);
				FolderCache.CacheChanged += FolderCache_CacheChanged;
				FolderCache.Failed += FolderCache_Failed;
			} else {
				FileCache = ProjectCache.Instance.GetFileStoreFileCache (ProjectID, customFilter, Type);
				FileCache.CacheChanged += FileCache_CacheChanged;
			}

			// Also updates the UI when done
			Update (true);

			// Builds the list from what the cache already holds; the background refresh raises
			// CacheChanged later, and that rebuilds it.
			SetFolderData ();
			UpdateBusy ();

			FileOfflineManager.Instance.Changed += Offline_Changed;
		}

		void SetPageTitle ()
		{
			var title = IsRoot ? L.T ("Filters") : CustomFilter.Name;

			// Only the root of a file-type folder gets the endpoint suffix, giving a title such as
			// "Filters (endpoint)".
			if (IsRoot && !string.IsNullOrEmpty (Common.Models.UserData.EndPoint) && Type.IsFileFolder ())
				title += " (" + Common.Models.UserData.EndPoint + ")";

			PageTitle = title;
		}

		void Offline_Changed (object sender, int? e)
		{
			UpdateStatus ();
		}

		public override void UpdateStatus ()
		{
			base.UpdateStatus ();

			// The footer counts come from the searched groups, so they are skipped until the
			// search results exist.
			if (SearchedItems == null)
				return;

			SetStatusText ();
		}

		public override void ToggleOffline ()
		{
			// When only some files are selected, the else branch adds all of them, so a partial
			// selection becomes a full one.
			if (IsSelectedForOffline) {
				FileOfflineManager.Instance.Remove (FileCache.Files, false);
				Analytics.TrackEvent ("CustomFilterFolder", "RemoveFromDevice", "FolderPage");
			} else {
				FileOfflineManager.Instance.Add (FileCache.Files);
				Analytics.TrackEvent ("CustomFilterFolder", "Download", "FolderPage");
			}
		}

		public override void Update (bool loadFromCache, bool resetOffline = false)
		{
			// No new refresh starts while the caches are still updating.
			if (IsBusy)
				return;

			// The cache updates run off the UI thread, and UpdateBusy is sent back to the main
			// thread because it sets bound properties.
			Task.Run (() => {
				FolderCache?.Update (loadFromCache, true);
				FileCache?.Update (loadFromCache, true);
				FileOfflineManager.Instance.Fire (resetOffline);
				Device.BeginInvokeOnMainThread (UpdateBusy);
			});
		}

		void FileCache_CacheChanged (object sender, System.EventArgs e)
		{
			UpdateBusy ();
			SetListData ();
		}

		void SetFolderData ()
		{
			SetPageTitle ();
			UpdateBusy ();
			SetListData ();
		}

		void SetListData ()
		{
			var items = new ObservableCollection<ItemGroup> ();

			// If it's the root folder, add custom filter folders
			if (IsRoot && FolderCache?.CustomFilterFolders?.Any () == true) {
				foreach (var item in FolderCache.CustomFilterFolders) {
					var gfolder = new ItemGroup (item.Filters.Select (f => FileStoreListItem.From (f, Type))) {
						Name = item.Name
					};
					items.Add (gfolder);
				}

				FilterCount = FolderCache.CustomFilterFolders.Count;
			} else if (Device.RuntimePlatform == "Android") {
				items.Add (new ItemGroup () { Name = L.T ("Filters") });
			}

			if (FileCache?.Files?.Any () == true) {
				// Cached file details are refreshed before the files are turned into list items.
				FileCache.UpdateDetails ();

				var listItems = FileCache.Files?.Select (file => FileStoreListItem.From (file, Type)).ToList ();
				var gfiles = new ItemGroup (listItems) {
					Name = L.T ("Files")
				};
				items.Add (gfiles);

				// SetStatusText later overwrites FileCount and FilterCount with counts taken from
				// the searched items.
				FileCount = listItems?.Count ?? 0;
			} else if (Device.RuntimePlatform == "Android") {
				items.Add (new ItemGroup () { Name = L.T ("Files") });
			}

			GroupedItems = items;

			UpdateBusy ();
		}

		void UpdateBusy ()
		{
			// NoData is based on whichever cache this folder uses: filter folders for the root,
			// files for a filter.
			NoData = !IsRoot ? FileCache?.Files?.Any () != true : FolderCache?.CustomFilterFolders.Any () != true;

			// The unused cache is null in this list; both are handed to UpdateNoData as they are.
			var caches = new List<ICache> { FileCache, FolderCache };
			var noDataText = IsRoot ? L.T ("No filters") : L.T ("No files");

			UpdateNoData (caches, true, noDataText);

			// While either cache is refreshing, the footer shows "Updating..." instead of the
			// counts.
			if (FileCache?.Updating == true || FolderCache?.Updating == true) {
				FooterText = L.T ("Updating") + "...";
			} else {
				SetStatusText ();
			}
		}

		void SetStatusText ()
		{
			var filesCount = 0;
			var filterCount = 0;

			// Counts are summed from the searched groups, so the footer follows the local search.
			// For example, a root with groups of 3 and 2 matching filters shows "5 filters".
			// Android placeholder groups add 0.
			if (SearchedGroupedItems?.Any () == true) {
				if (IsRoot) {
					// Root counts filters across all groups; a filter view counts files across all
					// groups, where only the files group holds items.
					filterCount = SearchedGroupedItems.Sum (items => items.Count);
				}
				else {
					filesCount = SearchedGroupedItems.Sum (items => items.Count);
				}
			}

			FileCount = filesCount;
			FilterCount = filterCount;

			FooterText = IsRoot
				? Language.TranslateNumber (FilterCount, "1 filter", "{0} filters")
				: Language.TranslateNumber (FileCount, "1 file", "{0} files");
		}

		void FolderCache_CacheChanged (object sender, System.EventArgs e)
		{
			SetFolderData ();
		}

		void FolderCache_Failed (object sender, System.EventArgs e)
		{
			UpdateBusy ();
		}

		protected override void DisposeViewModel ()
		{
			// Only the cache that was subscribed in the constructor is non-null here.
			if (FolderCache != null) {
				FolderCache.CacheChanged -= FolderCache_CacheChanged;
				FolderCache.Failed -= FolderCache_Failed;
			}

			if (FileCache != null) {
				FileCache.CacheChanged -= FileCache_CacheChanged;
			}

			// The singleton's event holds a reference to this view model until it is detached
			// here.
			FileOfflineManager.Instance.Changed -= Offline_Changed;
		}
	}
}
