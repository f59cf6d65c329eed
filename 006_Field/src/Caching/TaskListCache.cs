/*
 * Keeps a list of compact tasks for one scope, chosen by `CacheMode`: folder filters, a custom
 * view, a room, a zone or a 3D element. The list is held in memory and in SQLite. LoadRemoteData
 * fetches the scope from the service and SetData stores it. SaveToCache replaces the matching
 * rows, and LoadFromCache reads them back through GetEntries, which applies the same scope rules.
 * Tasks with pending outbox actions are recoloured on every load. `taskLock` guards only the swap
 * of the `Tasks` reference, and `SerializerLock` pairs the snapshot taken in SaveToCache with the
 * assignment in LoadFromCache.
 */
namespace Field.Caching
{
	using Common.Caching;
	using Common.Caching.Synchronization;
	using Common.Extensions;
	using Common.Utilities;
	using Field.Caching.Synchronization;
	using Field.Service;
	using System;
	using System.Collections.Generic;
	using System.IO.Compression;
	using System.Linq;
	using System.Threading.Tasks;

	public class TaskListCache : FieldAsyncProgramCacheBase
	{
		private List<FolderFilterKindEnum> _Filters = new List<FolderFilterKindEnum>();
		private readonly object SerializerLock = new object();
		private object taskLock = new object();

		/// <summary>
		/// The getter returns a copy. The setter copies its value, turns null into an empty list,
		/// and drops `Tasks` and resets the base, so the next load uses the new filters.
		/// </summary>
		public List<FolderFilterKindEnum> Filters { get { return _Filters?.ToList(); } set { _Filters = value?.ToList() ?? new List<FolderFilterKindEnum>(); Tasks = null; base.Reset(); } }
		/// <summary>
		/// A null folder, or a folder with null filters, results in an empty filter list.
		/// </summary>
		public APP_TaskFolder Folder { set { Filters = value?.Filters?.ToList(); } }

		/// <summary>
		/// The lock covers only reading and replacing the list reference, not changes made to the
		/// list's contents.
		/// </summary>
		public List<TaskCompactItem> Tasks { get { lock (taskLock) return _Tasks; } private set { lock (taskLock) _Tasks = value; } }

		private List<TaskCompactItem> _Tasks;

		public TaskListCacheMode CacheMode;
		public int BaseBuildingID;
		/// <summary>
		/// Set only by the view constructor; in every other mode it stays 0.
		/// </summary>
		private readonly int ViewID;
		private string RoomExternalID;
		private string ZoneName;
		private string ElementUniqueID;

		public TaskListCache(int projectID, ExtendedSQLiteConnection database, List<FolderFilterKindEnum> filters) : this(projectID, database)
		{
			CacheMode = TaskListCacheMode.Folder;
			Filters = filters;
		}

		public TaskListCache(int projectID, ExtendedSQLiteConnection database, int viewID) : this(projectID, database)
		{
			CacheMode = TaskListCacheMode.CustomTaskFilter;
			ViewID = viewID;
		}

		/// <summary>
		/// Both tables are created whatever the mode. The factory methods below set the mode and
		/// scope fields after this constructor has run.
		/// </summary>
		public TaskListCache(int projectID, ExtendedSQLiteConnection database) : base(projectID, database)
		{
			CreateTableLocked<TaskItemEntry>();
			CreateTableLocked<CustomTaskFilterEntry>();
		}

		public static TaskListCache CreateForRoom(int projectID, ExtendedSQLiteConnection database, int baseBuildingID, string roomExternalID)
		{
			return new TaskListCache(projectID, database)
			{
				CacheMode = TaskListCacheMode.Room,
				BaseBuildingID = baseBuildingID,
				RoomExternalID = roomExternalID
			};
		}

		public static TaskListCache CreateForZone(int projectID, ExtendedSQLiteConnection database, string zoneName)
		{
			return new TaskListCache(projectID, database)
			{
				CacheMode = TaskListCacheMode.Zone,
				ZoneName = zoneName
			};
		}

		public static TaskListCache CreateForElement3D(int projectID, ExtendedSQLiteConnection database, int baseBuildingID, string elementUniqueID)
		{
			return new TaskListCache(projectID, database)
			{
				CacheMode = TaskListCacheMode.Element3D,
				BaseBuildingID = baseBuildingID,
				ElementUniqueID = elementUniqueID
			};
		}

		/// <summary>
		/// A task turns `BlueDark` if it has a pending `TaskAction`, or if it is a managed
		/// hold-points checklist whose checklist ID has a pending hold-points `ChecklistAction`.
		/// Other colours are left as they are. For example, task 7 turns blue when 7 is among the
		/// outbox action IDs.
		/// </summary>
		public void UpdateStatusColors()
		{
			if (Tasks?.Any() != true) return;
			var actions = Outbox<TaskAction>.Instance.GetAllActionIDs();
			var checkListActions = Outbox<ChecklistAction>.Instance.GetActions(x => x.IsHoldPointsChecklist).Select(x => x.ObjectID).ToList();
			if (!actions.Any() && !checkListActions.Any()) return;

			foreach (var i in Tasks)
			{
				// Short-circuiting means `ManagedChecklistID.Value` is read only when
				// `IsManagedHoldPointsChecklist` is true.
				if (!actions.Contains(i.TaskID) && (!i.IsManagedHoldPointsChecklist || !checkListActions.Contains(i.ManagedChecklistID.Value))) continue;
				i.StatusColor = CalbedexColors.ColorToUInt(CalbedexColors.BlueDark);
			}
		}

		/// <summary>
		/// In Folder mode with no filters no call is made. SetData then still receives an empty
		/// list and replaces `Tasks` with it.
		/// </summary>
		protected override async Task LoadRemoteData()
		{
			if (IsDisposed) return;

			var data = new List<TaskCompactItem>();
			switch (CacheMode)
			{
				case TaskListCacheMode.Folder:
					if (Filters.Any()) data = (await GetFieldSlowService().GetTaskCompactItems4Async(Filters)).Value;
					break;
				case TaskListCacheMode.CustomTaskFilter:
					data = (await GetFieldSlowService().GetTaskCompactItemsByViewIDAsync(ViewID)).Value;
					break;
				case TaskListCacheMode.Room:
					data = (await GetFieldSlowService().GetTaskItemsForRoom2Async(RoomExternalID, BaseBuildingID)).Value;
					break;
				case TaskListCacheMode.Zone:
					data = (await GetFieldSlowService().GetTaskItemsForZoneAsync(ZoneName)).Value;
					break;
				case TaskListCacheMode.Element3D:
					data = (await GetFieldSlowService().GetTaskItemsForBuildingElementAsync(ElementUniqueID, BaseBuildingID)).Value;
					break;
			}
			SetData(data);
		}

		/// <summary>
		/// The disposal check keeps a late response from repopulating a disposed cache.
		/// </summary>
		private void SetData(List<TaskCompactItem> tasks)
		{
			if (IsDisposed) return;

			Tasks = tasks;
			Utilities.DrawingUtilities.SetTasksChanged();
			UpdateStatusColors();
		}

		/// <summary>
		/// Takes a snapshot of the rows under `SerializerLock`, then inside the database deletes
		/// the rows this scope currently selects and inserts the snapshot. Rows that belong only to
		/// other scopes are kept.
		/// </summary>
		protected override Task SaveToCache()
		{
			return Task.Run(() =>
			{
				List<TaskItemEntry> newItems;
				lock (SerializerLock)
				{
					if (IsDisposed) return;
					newItems = Tasks.Select(x => new TaskItemEntry(x)).ToList();
				}

				Database.Execute(db =>
				{
					if (IsDisposed) return;
					// The existing IDs are passed to `BatchForEach` with a size of 50, so each
					// delete receives a bounded ID list.
					GetEntries(db).Select(t => t.TaskID).ToList().BatchForEach(50, ids => db.Table<TaskItemEntry>().Delete(entry => ids.Contains(entry.TaskID)));
					db.InsertAll(newItems);

					// A custom view also stores its task ID list, since GetEntries uses that list
					// to find the view's rows.
					if (CacheMode == TaskListCacheMode.CustomTaskFilter)
					{
						db.Table<CustomTaskFilterEntry>().Delete(entry => entry.ViewID == ViewID);
						db.Insert(new CustomTaskFilterEntry(Tasks, ViewID));
					}
				});
			});
		}

		/// <summary>
		/// One cached row per task. The folder is stored as an int. The zone, room and element
		/// columns that GetEntries filters on are inherited from the base entry.
		/// </summary>
		private class TaskItemEntry : LocationCacheEntry<TaskCompactItem>
		{
			public int Folder { get; set; }
			public int TaskID { get; set; }

			public TaskItemEntry()
			{

			}

			public TaskItemEntry(TaskCompactItem item)
			{
				Folder = (int)item.Folder;
				TaskID = item.TaskID;
				Data = item;
				SetLocation(item.Location);
			}
		}

		/// <summary>
		/// Returns true only when at least one task was read. An empty match still replaces `Tasks`
		/// with an empty list but reports false.
		/// </summary>
		protected override Task<bool> LoadFromCache()
		{
			return Task.Run(() =>
			{
				if (IsDisposed) return false;

				var entries = Database.Execute(GetEntries);
				if (entries != null)
				{
					lock (SerializerLock)
					{
						if (IsDisposed) return false;
						Tasks = entries.Select(x => x.Data).ToList();
					}
					UpdateStatusColors();
					return Tasks?.Any() == true;
				}
				return false;
			});
		}

		/// <summary>
		/// Looks the task up by ID across all cached rows, whatever the mode.
		/// </summary>
		public TaskCompactItem GetItem(int taskID)
		{
			return Database.Execute(db => db.Table<TaskItemEntry>().FirstOrDefault(x => x.TaskID == taskID)?.Data);
		}

		/// <summary>
		/// In Folder mode the `All` filter matches every row; otherwise a row matches when its
		/// stored folder, cast back, is in `Filters`. A view with no stored ID list, or an unknown
		/// mode, yields an empty list.
		/// </summary>
		private List<TaskItemEntry> GetEntries(ExtendedSQLiteConnection db)
		{
			var entries = new List<TaskItemEntry>();
			switch (CacheMode)
			{
				case TaskListCacheMode.Folder:
					var all = Filters.Contains(FolderFilterKindEnum.All);
					entries = db.Table<TaskItemEntry>().Where(x => all || Filters.Contains((FolderFilterKindEnum)x.Folder)).ToList();
					break;
				case TaskListCacheMode.Zone:
					entries = db.Table<TaskItemEntry>().Where(x => x.Zones != null && x.Zones.Contains(ZoneName)).ToList();
					break;
				case TaskListCacheMode.Room:
					entries = db.Table<TaskItemEntry>().Where(x => x.RoomExternalID == RoomExternalID).ToList();
					break;
				case TaskListCacheMode.Element3D:
					entries = db.Table<TaskItemEntry>().Where(x => x.ElementUniqueID == ElementUniqueID).ToList();
					break;
				case TaskListCacheMode.CustomTaskFilter:
					var cachedTaskFilterEntry = db.Table<CustomTaskFilterEntry>().FirstOrDefault(x => x.ViewID == ViewID);
					if (cachedTaskFilterEntry != null)
					{
						var taskIDs = cachedTaskFilterEntry.Data.TaskIDs;
						entries = db.Table<TaskItemEntry>().Where(entry => taskIDs.Contains(entry.TaskID)).ToList();
					}
					break;
			}
			return entries;
		}

		/// <summary>
		/// Deletes one folder's rows without regard to the current mode.
		/// </summary>
		private void DeleteFolder(FolderFilterKindEnum folder)
		{
			Database.Execute(db => db.Table<TaskItemEntry>().Delete(x => x.Folder == (int)folder));
		}

		/// <summary>
		/// The error callback is empty, so a failed fetch or an empty result leaves the cache
		/// unchanged.
		/// </summary>
		public void UpdateRemoteItems(List<int> taskID)
		{
			GetFieldService().BeginGetTaskCompactItemsByTaskIDs(taskID, (ex, xe) => { }, (r) =>
			{
				var items = r.Value;
				if (items?.Any() != true) return;

				UpdateItems(items);
				UpdateStatusColors();
				DispatchCacheChanged();
			});
		}

		/// <summary>
		/// Replaces the database rows for the given IDs, 50 IDs per delete, and does not touch
		/// `Tasks` directly.
		/// </summary>
		public void UpdateItems(List<TaskCompactItem> items)
		{
			Database.Execute(db =>
			{
				items.Select(x => x.TaskID).ToList().BatchForEach(50, batchIDs => db.Table<TaskItemEntry>().Delete(x => batchIDs.Contains(x.TaskID)));
				db.InsertAll(items.Select(item => new TaskItemEntry(item)));
			});
			Poke(false, true);
			Utilities.DrawingUtilities.SetTasksChanged();
		}

		public async Task UpdateItemsAsync(List<TaskCompactItem> items)
		{
			await Database.ExecuteAsync(db =>
			{
				items.Select(x => x.TaskID).ToList().BatchForEach(50, batchIDs => db.Table<TaskItemEntry>().Delete(x => batchIDs.Contains(x.TaskID)));
				db.InsertAll(items.Select(item => new TaskItemEntry(item)));
			});
			await Poke(false, true);
			Utilities.DrawingUtilities.SetTasksChanged();
		}

		/// <summary>
		/// Replaces the task's row. The in-memory entry is replaced only if it is already present:
		/// with `Tasks` null the index is null and `index &gt;= 0` is false. A task missing from
		/// the list is not added.
		/// </summary>
		public void UpdateItem(TaskCompactItem item)
		{
			Database.Execute(db =>
			{
				db.Table<TaskItemEntry>().Delete(x => x.TaskID == item.TaskID);
				db.Insert(new TaskItemEntry(item));
				int? index = Tasks?.FindIndex(t => t.TaskID == item.TaskID);
				if (index >= 0)
				{
					Tasks[index.Value] = item;
				}
			});
			Utilities.DrawingUtilities.SetTasksChanged();
		}

		/// <summary>
		/// Brings the in-memory list in line with the database row. If both exist the entry is
		/// replaced; if only the list has it, the entry is removed; if only the row exists, the
		/// task is appended. Nothing happens when `Tasks` is null.
		/// </summary>
		public void UpdateItemFromDatabase(int itemID)
		{
			Database.Execute(db =>
			{
				if (Tasks == null) return;
				var item = db.Table<TaskItemEntry>().Where(x => x.TaskID == itemID).Select(x => x.Data).FirstOrDefault();
				var index = Tasks.FindIndex(t => t.TaskID == itemID);
				var itemExists = item != null;
				var indexExists = index >= 0;
				if (indexExists && itemExists)
				{
					Tasks[index] = item;
				}
				else if (indexExists)
				{
					Tasks.RemoveAt(index);
				}
				else if (itemExists)
				{
					Tasks?.Add(item);
				}
			});
		}

		public override void Reset()
		{
			base.Reset();
			Tasks = null;
		}

		/// <summary>
		/// Deletes every row of both tables for all scopes, not just this one, then resets.
		/// </summary>
		public override void Clear()
		{
			Database.Execute(db => db.Table<TaskItemEntry>().Delete(x => true));
			Database.Execute(db => db.Table<CustomTaskFilterEntry>().Delete(x => true));
			Reset();
		}

		/// <summary>
		/// `ClearValues` sets `Filters` through its setter, which stores an empty list and calls
		/// `base.Reset` again after disposal.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			ClearValues();
		}

		private void ClearValues()
		{
			Tasks = null;
			Filters = null;
			ZoneName = null;
			ElementUniqueID = null;
		}

		/// <summary>
		/// The list of task IDs stored for one custom view.
		/// </summary>
		private class TaskFilterTaskList
		{
			public List<int> TaskIDs { get; set; }

			public TaskFilterTaskList()
			{

			}

			public TaskFilterTaskList(List<int> taskIDs)
			{
				TaskIDs = taskIDs;
			}
		}

		private class CustomTaskFilterEntry : CacheEntry<TaskFilterTaskList>
		{
			public int ViewID { get; set; }

			public CustomTaskFilterEntry()
			{

			}

			/// <summary>
			/// Null tasks give an empty ID list, so the view loads nothing from the cache rather
			/// than failing.
			/// </summary>
			public CustomTaskFilterEntry(List<TaskCompactItem> tasks, int viewID)
			{
				var taskIDs = tasks?.Select(t => t.TaskID).ToList() ?? new List<int>();
				ViewID = viewID;
				Data = new TaskFilterTaskList(taskIDs);
			}
		}
	}
}
