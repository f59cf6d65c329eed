using System;
using System.Threading.Tasks;
using Common.Caching;
using Common.DependencyServices;
using Common.Utilities;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of the PDF viewer page: gets the document (from a URL, or from a function that
	/// makes the URL, e.g. a print request) into the data cache and hands the local file to the page.
	/// </summary>
	public class PDFViewerViewModel : ViewModelBase
	{
		readonly Func<Task<string>> _getUrl;

		/// <summary>
		/// Raised when FilePath holds the document to show.
		/// </summary>
		public event EventHandler FileReady;

		public string Url { get; private set; }

		public string FileName { get; }

		string _FilePath;
		/// <summary>
		/// Local path of the document once it is loaded.
		/// </summary>
		public string FilePath
		{
			get { return _FilePath; }
			private set
			{
				_FilePath = value;
				OnPropertyChanged();
			}
		}

		bool _ShowOfflineDownloadSuggestion;
		/// <summary>
		/// Whether the page suggests making the file available offline.
		/// </summary>
		public bool ShowOfflineDownloadSuggestion
		{
			get { return _ShowOfflineDownloadSuggestion; }
			set
			{
				_ShowOfflineDownloadSuggestion = value;
				OnPropertyChanged();
			}
		}

		public PDFViewerViewModel(string url, string fileName)
		{
			Url = url;
			FileName = fileName;
			PageTitle = fileName;
			RefreshCommand = new ClickCommand(() => Update());
		}

		public PDFViewerViewModel(Func<Task<string>> getUrl, string fileName) : this((string)null, fileName)
		{
			_getUrl = getUrl;
		}

		/// <summary>
		/// Loads the document: asks for the URL when a function makes it, fetches the file into the
		/// data cache (or takes it from there) and sets it; errors are shown on the page.
		/// </summary>
		public virtual async void Update()
		{
			IsBusy = true;
			ShowNoData = false;
			try
			{
				if (_getUrl != null)
				{
					Url = await _getUrl();
				}
				if (string.IsNullOrWhiteSpace(Url))
				{
					SetError(new InvalidOperationException("No document"));
					return;
				}
				if (System.IO.File.Exists(Url))
				{
					SetFile(Url);
					return;
				}
				await DataCache.Instance.GetOrDownload(Url);
				SetFile(DataCache.Instance.GetLocalFilePath(Url));
			}
			catch (Exception ex)
			{
				SetError(ex);
			}
		}

		/// <summary>
		/// Shows the document at the local path.
		/// </summary>
		protected void SetFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath) || !System.IO.File.Exists(filePath))
			{
				SetError(new System.IO.FileNotFoundException("The document could not be found.", filePath));
				return;
			}
			FilePath = filePath;
			IsBusy = false;
			NoData = false;
			ShowNoData = false;
			SetStatusChanged();
			FileReady?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Shows that the document could not be loaded (no connection, or the error).
		/// </summary>
		protected void SetError(Exception exception)
		{
			var connected = DependencyServiceFactory.AppUtils.IsInternetAvailable();
			IsBusy = false;
			NoData = true;
			NoDataText = connected ? L.T("The document could not be opened") : L.T("No connection");
			NoDataDetail = connected ? exception?.Message : L.T("Make sure that you have an internet connection.");
			ShowRefreshButton = true;
			ShowNoData = true;
			SetStatusChanged();
		}
	}
}
