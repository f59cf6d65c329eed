/*
 * Opens a file-store file in the PDF viewer, starting with the file's URL and name. If the device
 * is online, it then asks the file cache for a newer version of the file. When a newer version
 * exists, it replaces File, reloads through Update and records an analytics event. Update gets the
 * file from the cache, downloading it when needed, and passes it to the viewer or reports the
 * error.
 */
using System;
using Common.DependencyServices;
using Common.Models;
using Common.Messages;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.ModuleFileStore.Caching;
using Field.Service;
using Field.ModuleFileStore.Utilities;

namespace Field.ModuleFileStore.ViewModels
{
	internal class FileStorePDFViewerViewModel : PDFViewerViewModel
	{
		public APP_FileStoreFile File { get; set; }

		public FileStorePDFViewerViewModel(APP_FileStoreFile file)
			: base(file.GetURL(), file.Filename)
		{
			this.File = file;
			this.ShowOfflineDownloadSuggestion = true;
			this.GetNewestFile();
		}

		/// <summary>
		/// Offline, no check is made. Any exception from the cache lookup is swallowed, so the
		/// viewer keeps the file it opened with.
		/// </summary>
		private async void GetNewestFile()
		{
			if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
				return;
			
			try
			{
				var newest = await ProjectCache.Instance.GetFileStoreFileCache(this.ProjectID).GetNewestFile(this.File);
				if (newest != null)
				{
					this.File = newest;
					this.Update();
					Analytics.TrackEvent("File", "Open outdated PDF");
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Reads File when it runs, so calling it after GetNewestFile has swapped File loads the
		/// newer version.
		/// </summary>
		public async override void Update()
		{
			this.IsBusy = true;
			try
			{
				base.SetFile(await ProjectCache.Instance.GetFileStoreFileCache(this.ProjectID).GetOrDownload(this.File));
			}
			catch (Exception ex)
			{
				this.SetError(ex);
			}
		}
	}
}
