/*
 * Backs the task folder list. It subscribes to the project's task folder cache and the task outbox
 * in its constructor, and DisposeViewModel removes both subscriptions. Cache and outbox changes
 * refresh the draft count and NoData, and tell the view through ItemsChanged and FooterChanged.
 * Update refreshes all project caches in the background and also refreshes the folder cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Caching.Synchronization;
using Common.Extensions;
using Common.Foundation.Utilities;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Caching.Synchronization;
using Field.Service;
using Field.Utilities;
using Field.Views;
using Xamarin.Forms;

namespace Field.ViewModels
{
	public class TaskFoldersViewModel : ViewModelBase
	{
		public const string DRAFT_ENTRY = "DraftEntry";
		public const string CUSTOM_FILTERS_ENTRY = "CustomFiltersEntry";

		string _DraftNumber = "0";
		public string DraftNumber
		{
			get { return _DraftNumber; }
			set
			{
				_DraftNumber = value;
				OnPropertyChanged();
			}
		}

		string _FooterText;
		public string FooterText
		{
			get { return _FooterText; }
			set
			{
				_FooterText = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Read from ProjectCache.Instance on each access rather than stored.
		/// </summary>
		TaskFolderCache Cache => ProjectCache.Instance.TaskFolder;

		/// <summary>
		/// A null current project counts as not a field punchlist, so drafts can still show.
		/// </summary>
		public bool ShowDrafts => Cache.HasDrafts && UserCache.Instance.ProjectItemCache.CurrentProject?.IsFieldPunchlist != true;

		/// <summary>
		/// A null filter list counts as having no custom filters.
		/// </summary>
		public bool ShowCustomFilters => Cache.CustomFilterFolders?.Any() ?? false;

		public TaskFoldersViewModel()
		{
			PageTitle = ModulesUtilities.TabName(ModulesTabbedPage.FieldTab.Tasks);

			PullToRefreshCommand = new Command(PullToRefresh);
			RefreshCommand = new ClickCommand(() => Update());

			// These handlers must be removed in DisposeViewModel, or the shared outbox and cache
			// keep calling this instance.
			Outbox<TaskAction>.Instance.Changed2 += TaskOutbox_Changed;

			Cache.CacheChanged += FolderChanged;
			Cache.StatusChanged += FolderStatusChanged;

			UpdateDraftNumber();
		}
		protected override void DisposeViewModel()
		{
			Outbox<TaskAction>.Instance.Changed2 -= TaskOutbox_Changed;

			Cache.CacheChanged -= FolderChanged;
			Cache.StatusChanged -= FolderStatusChanged;
		}

		void PullToRefresh()
		{
			IsPullingToRefresh = true;
			Update();
		}

		public void Update(bool loadFromCache = false)
		{
			// The project-wide refresh runs on the thread pool and is not awaited; the folder
			// cache update starts from the calling thread.
			Task.Run(() => ProjectCache.Instance.UpdateCaches(loadFromCache));
			Cache.Update(loadFromCache, true, true);
			UpdateBusy();
		}

		public List<FolderItem> GetFolderItems()
		{
			UpdateBusy();
			// Null folders give an empty list rather than null.
			return Cache.Folders?.Select(x => new FolderItem(x)).ToList()
				   ?? new List<FolderItem>();
		}

		void FolderChanged(object sender, object e)
		{
			ItemsChanged?.Invoke(this, null);
			DraftNumber = DraftCount.ToString();
			UpdateBusy();
		}

		void FolderStatusChanged(object sender, bool failed)
		{
			UpdateBusy();
		}

		void UpdateBusy()
		{
			// NoData is true when Folders is null or empty.
			var noFolders = !(Cache.Folders?.Any() ?? false);
			NoData = noFolders;

			UpdateNoData(Cache, false, L.T("No folders"), "", true);
			// The footer text is built from the cache's updating flag and its last update time.
			FooterChanged?.Invoke(this, CalbedexUtil.GetUpdatedText(((ICache)Cache).Updating, Cache.LastUpdated));
		}

		void TaskOutbox_Changed(object sender, ActionStateChangedEventArgs<TaskAction> e)
		{
			UpdateDraftNumber();
			// An outbox change triggers a folder cache update that does not just load from the
			// cache.
			Cache.Update(false, true, true);
			ItemsChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler ItemsChanged;
		public event EventHandler<string> FooterChanged;


		/// <summary>
		/// Any exception from the cache is swallowed and counted as 0, so DraftNumber then shows
		/// "0".
		/// </summary>
		public int DraftCount
		{
			get
			{
				try
				{
					return Cache.DraftCount;
				}
				catch (Exception)
				{
					// ignored
				}

				return 0;
			}
		}

		public void UpdateDraftNumber()
		{
			DraftNumber = DraftCount.ToString();
		}
	}
}
