/*
 * Shows what is kept offline for the current project, with one section per file area that the
 * project has enabled. Files, PublishedFiles and SharedFiles each become one group, listing the
 * offline folders first and then the offline files. Version sets and distribution lists become one
 * group per list ID. The whole list is rebuilt from the caches on Update and whenever
 * FileOfflineManager raises Changed. The handler is attached in the constructor and detached in
 * DisposeViewModel.
 */
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.ModuleFileStore.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Field.ModuleFileStore.Caching;

namespace Field.ModuleFileStore.ViewModels
{
	internal class OfflineFolderViewModel : FolderViewModelBase
	{
		/// <summary>
		/// The view spans several areas, so each row carries its own area type from From, while the
		/// view itself reports Undefined.
		/// </summary>
		public override APP_FileStoreFolderTypeEnum FolderType => APP_FileStoreFolderTypeEnum.Undefined;
		public override bool ShowRefreshButton => false;
		public override string Description => "OfflineFolder";
		/// <summary>
		/// Recomputed on every read from the files currently in GroupedItems, so it follows the
		/// latest rebuild.
		/// </summary>
		public override List<GalleryItem> GalleryItems => FileStoreUtilities.GetGalleryItems(GetFiles());
		public OfflineFolderViewModel()
		{
			PageTitle = L.T("Offline files");
			GroupItems = true;
			UseLocalSearch = true;

			// FileOfflineManager is a singleton, so without the matching removal in
			// DisposeViewModel it would keep this view model alive.
			FileOfflineManager.Instance.Changed += Offline_Changed;
		}

		/// <summary>
		/// Both parameters are ignored, and the list is always rebuilt from the local caches.
		/// </summary>
		public override void Update(bool loadFromCache, bool resetOffline = false)
		{
			SetListData();
			Task.Run(() => FileOfflineManager.Instance.Fire(false));
		}

		private void SetListData()
		{
			var groups = new ObservableCollection<ItemGroup>();
			var project = UserCache.Instance.ProjectItemCache.CurrentProject;

			// With no current project the groups stay empty, which sets NoData.
			if (project != null)
			{
				if (project.FilesEnabled)
				{
					groups.Add(GetFolderGroup(APP_FileStoreFolderTypeEnum.Files));
				}

				if (project.PublishedFilesEnabled)
				{
					groups.Add(GetFolderGroup(APP_FileStoreFolderTypeEnum.PublishedFiles));
				}

				if (project.SharedFilesEnabled)
				{
					groups.Add(GetFolderGroup(APP_FileStoreFolderTypeEnum.SharedFiles));
				}

				if (project.VersionSetsEnabled)
				{
					// Unlike the file areas, this can add several groups, one per list.
					GetListGroup(APP_FileStoreFolderTypeEnum.VersionSet).ForEach(groups.Add);
				}

				if (project.DistributionListsEnabled)
				{
					GetListGroup(APP_FileStoreFolderTypeEnum.DistributionList).ForEach(groups.Add);
				}
			}

			GroupedItems = groups;
			UpdateBusy();
		}

		private ItemGroup GetFolderGroup(APP_FileStoreFolderTypeEnum type)
		{
			var groupItems = new List<FileStoreListItem>();

			// IDs whose folder is missing from the cache are skipped without notice.
			foreach (var folderID in ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(type))
			{
				var folder = ProjectCache.Instance.GetFileStoreFolderCache(type).GetFolder(folderID);

				if (folder != null)
				{
					var listItem = FileStoreListItem.From(folder, type);
					groupItems.Add(listItem);
				}
			}

			var fileItems = GetListItems(ProjectCache.Instance.Settings.GetOfflineFileStoreAreaFileIDs(type), type);

			// A group is returned even when it has no rows, so an enabled area always shows a
			// heading. The folders come before the files.
			return new ItemGroup(groupItems.Concat(fileItems)) { Name = type.GetRootFolderName() };
		}

		private List<ItemGroup> GetListGroup(APP_FileStoreFolderTypeEnum type)
		{
			// Offline list entries are grouped by list ID, which is used to name
			// the group.
			var itemsOfflineInGroups = ProjectCache.Instance.Settings.GetOfflineFileStoreListFiles(type).GroupBy(g => g.listID);

			// For example, the entries (list 5, file 10), (5, 11) and (7, 12) give two groups:
			// list 5 with files 10 and 11, and list 7 with file 12.
			var groups = new List<ItemGroup>();

			foreach (var group in itemsOfflineInGroups)
			{
				var groupId = group.Key;
				var fileIds = group.Select(item => item.areaFileID).ToList();

				// The name can be null when the list is no longer cached.
				var itemGroup = new ItemGroup(GetListItems(fileIds, type)) { Name = GetGroupName(type, groupId) };
				groups.Add(itemGroup);
			}

			return groups;
		}

		private List<FileStoreListItem> GetListItems(List<int> areaFileIDs, APP_FileStoreFolderTypeEnum type)
		{
			var items = new List<FileStoreListItem>();

			foreach (var areaFileID in areaFileIDs)
			{
				// The cache is chosen by ProjectID and searched by area file ID and type. Missing
				// files are skipped, and UpdateDetail runs first so the row shows the current
				// Detail.
				var cachedFile = ProjectCache.Instance.GetFileStoreFileCache(ProjectID).Get(areaFileID, type);

				if (cachedFile != null)
				{
					cachedFile.UpdateDetail();
					var item = FileStoreListItem.From(cachedFile, type);
					items.Add(item);
				}
			}

			return items;
		}

		private string GetGroupName(APP_FileStoreFolderTypeEnum type, int listID)
		{
			switch (type)
			{
				case APP_FileStoreFolderTypeEnum.DistributionList:
					return ProjectCache.Instance.FileStoreDistributionLists.Get(listID)?.Name;

				case APP_FileStoreFolderTypeEnum.VersionSet:
					return ProjectCache.Instance.FileStoreVersionSets.Get(listID)?.Name;
			}

			// Types other than the two list kinds have no group name.
			return null;
		}

		private List<APP_FileStoreFile> GetFiles()
		{
			// Returns null before the first build; otherwise it flattens all groups and keeps only
			// file rows.
			return GroupedItems?.SelectMany(g => g).Where(item => item.Data is APP_FileStoreFile).Select(item => item.Data as APP_FileStoreFile).ToList();
		}

		private void UpdateBusy()
		{
			// NoData follows the item count of the freshly built list.
			NoData = GetItemCount() == 0;
			NoDataText = L.T("No files or folders");
			NoDataDetail = L.T("Files and folders can be made available offline so you always have access to them.");

			// The data is local, so refreshing is turned off and any busy or pull indicators are
			// cleared.
			RefreshCommand = null;
			IsBusy = false;
			IsPullingToRefresh = false;
		}

		private void Offline_Changed(object sender, int? e)
		{
			// The event argument is ignored, and any change rebuilds the entire list.
			SetListData();
			UpdateStatus();
		}

		protected override void DisposeViewModel()
		{
			FileOfflineManager.Instance.Changed -= Offline_Changed;
		}
	}
}
