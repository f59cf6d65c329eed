/*
 * Keeps per-project file-store folders and version sets in memory and mirrored in local SQLite
 * tables, refreshed from the field service. FolderCache holds the folders of one folder type. It
 * answers tree questions (root, children, ancestors) from the in-memory list and name searches
 * from the stored rows. It also expands the offline folder selection from project settings into
 * folder IDs. Both caches override the same hooks: load from the local table, load from the
 * service, save back, and reset or clear.
 */
using Field.Caching;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

using APP_FileStoreFolderTypeEnum = Field.Service.APP_FileStoreFolderTypeEnum;
using APP_FileStoreFolder = Field.Service.APP_FileStoreFolder;
using APP_FileStoreCustomFilterFolder = Field.Service.APP_FileStoreCustomFilterFolder;
using APP_VersionSet = Field.Service.APP_VersionSet;
using Common.Caching;

namespace Field.ModuleFileStore.Caching
{
	public class OfflineStatusResult
	{
		public string Text;
		public OfflineStatus Status;
		public OfflineIcon Icon;
	}
	public class OfflineIcon
	{
		public string Image;
		public bool IsBusy;
		public OfflineIcon(string image = "", bool busy = false)
		{
			Image = image;
			IsBusy = busy;
		}
	}

	class FolderCache : FieldProgramCacheBase
	{
		/// <summary>
		/// Row type for folders. FolderType lets folders of different types share one table, and
		/// SearchString holds the lowercased name so searches ignore case. The parameterless
		/// constructor lets SQLite build rows when reading.
		/// </summary>
		class FolderEntry : CacheEntry<APP_FileStoreFolder>
		{
			public FolderEntry() { }

			public int FolderID { get; set; }
			public int FolderType { get; set; }
			public string SearchString { get; set; }
			public int? ParentID { get; set; }


			public FolderEntry(APP_FileStoreFolder folder, APP_FileStoreFolderTypeEnum type)
			{
				Data = folder;
				FolderID = folder.ID;
				FolderType = (int)type;
				SearchString = folder.Name?.ToLower();
				ParentID = folder.ParentID;
			}
		}
		/// <summary>
		/// These rows have no type column, so every FolderCache instance reads and replaces the
		/// same set of custom filter rows.
		/// </summary>
		class FileStoreCustomFilterFolderEntry : CacheEntry<APP_FileStoreCustomFilterFolder>
		{
			public FileStoreCustomFilterFolderEntry() { }

			public FileStoreCustomFilterFolderEntry(APP_FileStoreCustomFilterFolder folder)
			{
				Data = folder;
			}
		}
		public List<APP_FileStoreFolder> Folders;
		public List<APP_FileStoreCustomFilterFolder> CustomFilterFolders;
		/// <summary>
		/// Guards only the cached selection IDs, not Folders or CustomFilterFolders.
		/// </summary>
		readonly object FolderLock = new object();
		/// <summary>
		/// Sent with each service fetch and replaced by the value in the response; Reset sets it
		/// back to 0.
		/// </summary>
		int LatestLogID;
		APP_FileStoreFolderTypeEnum Type;
		List<int> _SelectedFolderAndSubFolderIDs;
		public List<int> SelectedFolderAndSubFolderIDs
		{
			get
			{
				// Computed lazily and kept until the setter nulls it. For example, settings [5],
				// where folder 5 has child 7 and 7 has child 9, gives [7, 9, 5]. IDs missing from
				// Folders add nothing, and overlapping selections can repeat IDs. If this is read
				// before Folders is loaded, the result is an empty list that stays until the next
				// reset.
				lock (FolderLock)
				{
					if (_SelectedFolderAndSubFolderIDs == null)
					{
						var selectedFolderAndSubFolderIDs = ProjectCache.Instance.Settings.GetOfflineFileStoreFolderIDs(Type) ?? new List<int>();
						_SelectedFolderAndSubFolderIDs = selectedFolderAndSubFolderIDs.SelectMany(f => GetSubFolderIDs(f, true, true)).ToList();
					}
					return _SelectedFolderAndSubFolderIDs;
				}
			}

			private set
			{
				lock (FolderLock)
				{
					_SelectedFolderAndSubFolderIDs = value;
				}
			}
		}
		/// <summary>
		/// Both tables are created on construction, before any load or save touches them.
		/// </summary>
		public FolderCache(int projectID, ExtendedSQLiteConnection database, APP_FileStoreFolderTypeEnum type) : base(projectID, database)
		{
			Type = type;
			CreateTableLocked<FolderEntry>();
			CreateTableLocked<FileStoreCustomFilterFolderEntry>();
		}
		/// <summary>
		/// Null when Folders is not loaded or no folder lacks a parent.
		/// </summary>
		public APP_FileStoreFolder RootFolder =>
			Folders?.FirstOrDefault(x => !x.ParentID.HasValue);
		public List<APP_FileStoreFolder> GetSubFolders(APP_FileStoreFolder folder, bool includeSelf = false, bool recursive = false)
		{
			// If folder is null, null equals null here, so the parentless folders are returned.
			var subfolders = Folders?.Where(f => f.ParentID == folder?.ID)?.ToList() ?? new List<APP_FileStoreFolder>();
			if (recursive)
			{
				// Loops over a copy because descendants are appended to subfolders during the
				// loop. Each child's subtree follows all the direct children.
				foreach (var f in subfolders.ToList())
				{
					var sub = GetSubFolders(f, recursive: true);
					subfolders.AddRange(sub);
				}
			}
			// The folder itself goes last, after its descendants.
			if (includeSelf)
				subfolders.Add(folder);
			return subfolders;
		}
		/// <summary>
		/// Makes the next read of SelectedFolderAndSubFolderIDs recompute the list from current
		/// Folders.
		/// </summary>
		internal void SetSelectedFoldersChanged()
		{
			SelectedFolderAndSubFolderIDs = null;
		}
		public List<APP_FileStoreFolder> GetSubFolders(int folderID, bool includeSelf = false, bool recursive = false)
		{
			// An unknown ID gives an empty list, even with includeSelf.
			var folder = GetFolder(folderID);
			if (folder != null)
				return GetSubFolders(folder, includeSelf, recursive);
			else
				return new List<APP_FileStoreFolder>();
		}
		public List<int> GetSubFolderIDs(int folderID, bool includeSelf = false, bool recursive = false)
		{
			return GetSubFolders(folderID, includeSelf, recursive).Select(f => f.ID).ToList();
		}
		public List<APP_FileStoreFolder> GetParentFolders(int folderID, bool includeSelf = false)
		{
			var folder = GetFolder(folderID);
			return GetParentFolders(folder, includeSelf);
		}
		public List<APP_FileStoreFolder> GetParentFolders(APP_FileStoreFolder folder, bool includeSelf = false)
		{
			var parents = new List<APP_FileStoreFolder>();
			if (folder == null)
				return parents;
			if (includeSelf)
				parents.Add(folder);
			// Walks upward nearest parent first, for example self, parent, grandparent. It stops
			// at the root or at a parent ID that is not in Folders.
			while (folder.ParentID.HasValue)
			{
				var parent = GetFolder(folder.ParentID.Value);
				if (parent == null)
					break;
				parents.Add(parent);
				folder = parent;
			}
			return parents;

		}
		public bool HasSubFolders(APP_FileStoreFolder folder)
		{
			return Folders?.Any(f => f.ParentID == folder?.ID) == true;
		}
		public APP_FileStoreFolder GetFolder(int folderID)
		{
			return Folders?.FirstOrDefault(f => f.ID == folderID);
		}
		private FolderEntry GetEntry(int folderID)
		{
			return Database.Execute(db => db.Table<FolderEntry>().FirstOrDefault(folder => folder.FolderID == folderID && folder.FolderType == (int)Type));
		}
		protected override void LoadRemoteData()
		{
			GetFieldService().BeginFileStoreGetFolders2(Type, LatestLogID, LoadRemoteFailed, r =>
			{
				// On success, the selection is invalidated first. Folders is replaced only when
				// the response carries a list, but custom filter folders and LatestLogID are
				// always replaced.
				SetSelectedFoldersChanged();
				if (r.Value.Folders != null)
					Folders = r.Value.Folders;
				CustomFilterFolders = r.Value.CustomFilterFolders;
				LatestLogID = r.Value.LatestLogID;
				FinishedUpdating();
			});
		}
		protected override void SaveToCache()
		{
			Database.Execute(db =>
			{
				// Folders must be non-null here. Only rows of this cache's type are deleted before
				// the insert, so other types' folders stay.
				var foldersToSave = Folders.Select(folder => new FolderEntry(folder, Type)).ToList();
				db.Table<FolderEntry>().Delete(entry => entry.FolderType == (int)Type);
				db.InsertAll(foldersToSave, true);

				var filterFolderToSave = CustomFilterFolders?.Select(cff => new FileStoreCustomFilterFolderEntry(cff))?.ToList();

				db.Table<FileStoreCustomFilterFolderEntry>().Delete(cff => true);
				if (filterFolderToSave != null && filterFolderToSave.Any())
					db.InsertAll(filterFolderToSave, true);


			});
		}
		public override void Reset()
		{
			// Clears memory only; Clear also deletes the stored rows.
			base.Reset();
			Folders = null;
			CustomFilterFolders = null;
			SelectedFolderAndSubFolderIDs = null;
			LatestLogID = 0;
		}

		public override void Clear()
		{
			Database.Execute(db => db.Table<FolderEntry>().Delete(x => true));
			Database.Execute(db => db.Table<FileStoreCustomFilterFolderEntry>().Delete(cff => true));
			Reset();
		}
		protected override bool LoadFromCache()
		{
			return Database.Execute(db =>
			{
				Folders = db.Table<FolderEntry>().Where(entry => entry.FolderType == (int)Type).Select(entry => entry.Data).ToList();
				CustomFilterFolders = db.Table<FileStoreCustomFilterFolderEntry>().Select(cff => cff.Data).ToList();
				// Empty tables count as no usable cache.
				return Folders?.Any() == true || CustomFilterFolders?.Any() == true;
			});
		}
		public List<APP_FileStoreFolder> GetSearchResults(string query, int? folderID)
		{
			if (string.IsNullOrWhiteSpace(query))
				return new List<APP_FileStoreFolder>();
			// Lowercased to match SearchString. For example, "Doc" finds "Old docs". A folderID
			// limits results to direct children of that folder, not deeper descendants.
			query = query.ToLower();
			// Searches the stored rows, so the results reflect the last save, not the in-memory
			// Folders.
			return Database.Execute(db =>
				db.Table<FolderEntry>().Where(x => x.FolderType == (int)Type && x.SearchString.Contains(query) && (folderID == null || x.ParentID == folderID))
					.Select(x => x.Data).ToList());

		}
	}


	public class VersionSetCache : FieldAsyncProgramCacheBase
	{
		class ItemEntry : CacheEntry<APP_VersionSet>
		{
			public ItemEntry() { }

			public int VersionSetID { get; set; }


			public ItemEntry(APP_VersionSet versionSet)
			{
				Data = versionSet;
				VersionSetID = versionSet.ID;
			}
		}
		public List<APP_VersionSet> VersionSets
		{
			get
			{
				// The lock only guards swapping the list reference, not changes to the list's
				// contents.
				lock (VersionSetLock)
					return _VersionSets;
			}
			set
			{
				lock (VersionSetLock)
					_VersionSets = value;
			}
		}
		readonly object VersionSetLock = new object();
		List<APP_VersionSet> _VersionSets = new List<APP_VersionSet>();

		public VersionSetCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
		{
			CreateTableLocked<ItemEntry>();
		}
		public APP_VersionSet Get(int id)
		{
			// Reads the stored rows, so only version sets saved by SaveToCache are found.
			return Database.Execute(db => db.Table<ItemEntry>().FirstOrDefault(f => f.VersionSetID == id)?.Data);
		}

		protected override async Task LoadRemoteData()
		{
			var response = await GetFieldService().FileStoreGetVersionSetsAsync();
			VersionSets = response.Value;
		}

		protected override Task SaveToCache()
		{
			return Database.ExecuteAsync(db =>
			{
				// Replaces all rows with the current VersionSets list.
				db.DeleteAll<ItemEntry>();
				db.InsertAll(VersionSets.Select(x => new ItemEntry(x)), true);
			});
		}

		public override void Reset()
		{
			base.Reset();
			VersionSets = null;
		}
		public override void Clear()
		{
			Database.Execute(db => db.Table<ItemEntry>().Delete(x => true));
			Reset();
		}
		protected override Task<bool> LoadFromCache()
		{
			return Database.Execute(async db =>
			{
				VersionSets = db.Table<ItemEntry>().Select(x => x.Data).ToList();
				// Returns true only when stored version sets exist.
				return VersionSets?.Any() == true;
			});
		}
	}
}
