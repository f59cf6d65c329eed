using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.Caching;
using Common.DependencyServices;
using Common.Models;
using Common.Services.Navigation;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.ViewModels
{
	/// <summary>
	/// Base of the page view models: page title, busy and no-data state that the page's status
	/// indicator binds to, the refresh commands, and the navigation of the page that shows it.
	/// </summary>
	public class ViewModelBase : BindableViewModel, IDisposable
	{
		#region Page state

		string _PageTitle;
		public string PageTitle
		{
			get { return _PageTitle; }
			set
			{
				_PageTitle = value;
				OnPropertyChanged();
			}
		}

		bool _IsBusy;
		public bool IsBusy
		{
			get { return _IsBusy; }
			set
			{
				if (_IsBusy == value)
				{
					return;
				}
				_IsBusy = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(ShowActivityIndicator));
				OnIsBusyChanged();
			}
		}

		bool _NoData;
		public bool NoData
		{
			get { return _NoData; }
			set
			{
				_NoData = value;
				OnPropertyChanged();
			}
		}

		bool? _ShowNoData;
		/// <summary>
		/// Whether the status indicator shows its no-data text (title, detail and refresh button):
		/// until a caller sets it, whenever there is no data and the page is not busy.
		/// </summary>
		public bool ShowNoData
		{
			get { return _ShowNoData ?? (NoData && !IsBusy); }
			set
			{
				_ShowNoData = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(ShowData));
			}
		}

		/// <summary>
		/// Whether the page shows its data: whenever the status indicator doesn't show no-data.
		/// </summary>
		public bool ShowData => !ShowNoData;

		string _NoDataText;
		public string NoDataText
		{
			get { return _NoDataText; }
			set
			{
				_NoDataText = value;
				OnPropertyChanged();
			}
		}

		string _NoDataDetail;
		public string NoDataDetail
		{
			get { return _NoDataDetail; }
			set
			{
				_NoDataDetail = value;
				OnPropertyChanged();
			}
		}

		bool _ShowRefreshButton;
		public virtual bool ShowRefreshButton
		{
			get { return _ShowRefreshButton; }
			set
			{
				_ShowRefreshButton = value;
				OnPropertyChanged();
			}
		}

		bool _IsPullingToRefresh;
		public bool IsPullingToRefresh
		{
			get { return _IsPullingToRefresh; }
			set
			{
				_IsPullingToRefresh = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(ShowActivityIndicator));
			}
		}

		/// <summary>
		/// The page's own spinner runs while busy, unless the pull-to-refresh spinner already shows.
		/// </summary>
		public bool ShowActivityIndicator => IsBusy && !IsPullingToRefresh;

		ICommand _RefreshCommand;
		public ICommand RefreshCommand
		{
			get { return _RefreshCommand; }
			set
			{
				_RefreshCommand = value;
				OnPropertyChanged();
			}
		}

		ICommand _PullToRefreshCommand;
		public ICommand PullToRefreshCommand
		{
			get { return _PullToRefreshCommand; }
			set
			{
				_PullToRefreshCommand = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The project the signed-in user works in.
		/// </summary>
		public int ProjectID => UserData.ProjectID;

		/// <summary>
		/// Alerts and modal navigation of the page that shows this view model; set when the page
		/// takes the view model.
		/// </summary>
		public NavigationService Navigation { get; set; }

		public bool IsDisposed { get; private set; }

		#endregion

		protected virtual void OnIsBusyChanged()
		{
		}

		/// <summary>
		/// Tells the bindings that the busy and no-data state may have changed.
		/// </summary>
		public void SetStatusChanged()
		{
			OnPropertyChanged(nameof(IsBusy));
			OnPropertyChanged(nameof(NoData));
			OnPropertyChanged(nameof(ShowNoData));
			OnPropertyChanged(nameof(ShowData));
			OnPropertyChanged(nameof(NoDataText));
			OnPropertyChanged(nameof(NoDataDetail));
			OnPropertyChanged(nameof(ShowActivityIndicator));
			OnPropertyChanged(nameof(IsPullingToRefresh));
		}

		/// <summary>
		/// Sets the busy state; a finished load also ends the pull-to-refresh spinner.
		/// </summary>
		public void UpdateStatus(bool loading = false)
		{
			IsBusy = loading;
			if (!loading)
			{
				IsPullingToRefresh = false;
			}
			SetStatusChanged();
		}

		/// <summary>
		/// Shows the status indicator with an error (or, without a title, the generic error text).
		/// </summary>
		public void ShowErrorStatus(string title = null, string detail = null)
		{
			IsBusy = false;
			IsPullingToRefresh = false;
			NoData = true;
			NoDataText = title ?? L.T("An error occurred");
			NoDataDetail = detail;
			ShowNoData = true;
			SetStatusChanged();
		}

		/// <summary>
		/// Sets the status indicator from the caller's own state.
		/// </summary>
		/// <param name="loading">The load failed: the text is shown even when data is left from before.</param>
		/// <param name="pullRefresh">Data is still being fetched: the page stays busy and shows no text.</param>
		/// <param name="message">Title shown when there is no data.</param>
		/// <param name="detail">Detail shown under the title.</param>
		/// <param name="error">Taken for the callers that pass it (true around a download, load or fill that may
		/// fail, and from a compose page that has a type); it shows nothing by itself: the text follows NoData and
		/// <paramref name="loading"/>, so a load that ends with data shows none.</param>
		/// <param name="errorMessage">Detail used instead of <paramref name="detail"/> when it is set.</param>
		public void UpdateNoData(bool loading = false, bool pullRefresh = false, string message = null, string detail = null, bool error = false, string errorMessage = null)
		{
			IsBusy = pullRefresh;
			if (!pullRefresh)
			{
				IsPullingToRefresh = false;
			}
			NoDataText = message;
			NoDataDetail = string.IsNullOrEmpty(errorMessage) ? detail : errorMessage;
			ShowNoData = !pullRefresh && (NoData || loading);
			SetStatusChanged();
		}

		/// <summary>
		/// Shows (or clears, with empty texts) the no-data text without changing the busy state.
		/// </summary>
		public void UpdateNoData(string noDataText, string noDataDetail = null, bool noData = true)
		{
			NoData = noData;
			NoDataText = noDataText;
			NoDataDetail = noDataDetail;
			ShowNoData = noData && !IsBusy;
			SetStatusChanged();
		}

		/// <summary>
		/// Sets the status indicator from one cache: busy while it updates, the connection or error
		/// text when its update failed, otherwise <paramref name="errorMessage"/> when there is no data.
		/// </summary>
		/// <param name="cache">The cache the page shows.</param>
		/// <param name="showWhileUpdating">Show the no-data text also while the cache still updates.</param>
		/// <param name="errorMessage">Title shown when there is no data.</param>
		/// <param name="errorDetail">Detail shown when there is no data.</param>
		/// <param name="allowToasts">Taken for the callers that pass it; a failed update over shown data
		/// changes nothing here.</param>
		public void UpdateNoData(ICache cache, bool showWhileUpdating = false, string errorMessage = null, string errorDetail = null, bool allowToasts = false)
		{
			UpdateNoData(cache == null ? new List<ICache>() : new List<ICache> { cache }, showWhileUpdating, errorMessage, errorDetail, allowToasts);
		}

		/// <summary>
		/// As <see cref="UpdateNoData(ICache, bool, string, string, bool)"/> for the caches a page
		/// shows together: busy while any of them updates, failed when any update failed.
		/// </summary>
		public void UpdateNoData(List<ICache> caches, bool showWhileUpdating = false, string errorMessage = null, string errorDetail = null, bool allowToasts = false)
		{
			var updating = caches.Any(c => c != null && c.Updating);
			var failed = caches.Any(c => c != null && c.UpdateFailed);

			IsBusy = updating;
			if (!updating)
			{
				IsPullingToRefresh = false;
			}

			if (failed && !updating)
			{
				var connected = DependencyServiceFactory.AppUtils.IsInternetAvailable();
				if (NoData)
				{
					NoDataText = connected ? L.T("An error occurred") : L.T("No connection");
					NoDataDetail = connected ? null : L.T("Make sure that you have an internet connection.");
					ShowRefreshButton = true;
				}
			}
			else
			{
				NoDataText = errorMessage;
				NoDataDetail = errorDetail;
			}
			ShowNoData = NoData && (!updating || showWhileUpdating);
			SetStatusChanged();
		}

		/// <summary>
		/// Waits until every cache has its data; false when one of them could not get it.
		/// </summary>
		protected async Task<bool> WaitForCachesReady(IEnumerable<AsyncProgramCacheBase> caches)
		{
			var results = await Task.WhenAll(caches.Where(c => c != null).Select(c => c.IsCacheDataReady()));
			return results.All(ready => ready);
		}

		/// <summary>
		/// Runs the refresh command the view model set, as the refresh button would.
		/// </summary>
		public void Refresh()
		{
			if (RefreshCommand?.CanExecute(null) == true)
			{
				RefreshCommand.Execute(null);
			}
		}

		/// <summary>
		/// Releases what the view model subscribed to; called once, when its page is disposed.
		/// </summary>
		protected virtual void DisposeViewModel()
		{
		}

		public void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}
			IsDisposed = true;
			DisposeViewModel();
		}
	}
}
