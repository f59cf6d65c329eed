/*
 * Lets the user pick photos from one capture album, identified by the album's ID. Update loads the
 * matching location point. It tries the location point cache first when asked, then the network
 * when nothing was found and internet is available. It turns each item of the point into an
 * ImageCollectionItem. The constructor runs the cached load at once, while refresh and
 * pull-to-refresh go straight to the network path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;
using ImageCollectionItem = Common.Controls.ImageCollectionItem;

namespace Field.ViewModels
{
	public class SelectCapturePhotosViewModel : ViewModelBase
	{
		private readonly int CaptureLocationPointID;

		private List<ImageCollectionItem> _ImageCollectionItems;
		public List<ImageCollectionItem> ImageCollectionItems
		{
			get
			{
				return _ImageCollectionItems;
			}
			set
			{
				_ImageCollectionItems = value;
				OnPropertyChanged(nameof(ImageCollectionItems));
				// PhotosFooterText is computed from this list, so it must be announced as changed
				// whenever the list is replaced.
				OnPropertyChanged(nameof(PhotosFooterText));
			}
		}

		public string PhotosFooterText => GetFooterText();

		/// <summary>
		/// The page title is formatted from this value, giving "Select up to 20 photos".
		/// </summary>
		public int MaxSelectionLimit => 20;

		public SelectCapturePhotosViewModel(APP_CaptureCompactItem photoAlbum)
		{
			PageTitle = String.Format(L.T("Select up to {0} photos"), MaxSelectionLimit);

			CaptureLocationPointID = photoAlbum.ID;

			RefreshCommand = new ClickCommand(() => Update(false));

			PullToRefreshCommand = new Command(PullToRefresh);

			Update(true);
		}

		private void PullToRefresh()
		{
			IsPullingToRefresh = true;

			Update();
		}

		/// <summary>
		/// Because the method is async void, callers cannot await it, and every exception must be
		/// caught inside it. The page is marked as having no data before loading starts.
		/// </summary>
		private async void Update(bool loadFromCache = false)
		{
			bool error = false;
			NoData = true;
			UpdateNoData(false, true, null, "");

			try
			{
				var cache = ProjectCache.Instance.GetCaptureLocationPointCache(ProjectID);
				APP_CaptureLocationPoint capturePhoto = null;

				// Initial loading
				if (loadFromCache)
				{
					capturePhoto = await cache.GetCaptureLocationPoint(CaptureLocationPointID);
				}

				// When loadFromCache is false, capturePhoto is still null here, so this is the
				// only load. Offline, it stays null and the page shows no photos.
				if (capturePhoto == null && AppUtils.IsInternetAvailable)
				{
					// Update
					capturePhoto = await cache.LoadCaptureLocationPointAsync(CaptureLocationPointID);
				}

				// The thumbnail URL is preferred, and the full image URL passed through
				// FieldUtilities.GetURL is used only when the thumbnail is blank. Data keeps the
				// source item. A null point makes the whole list null.
				ImageCollectionItems = capturePhoto?.Items.Select(x => new ImageCollectionItem(!String.IsNullOrWhiteSpace(x.ThumbnailURL) ? x.ThumbnailURL : FieldUtilities.GetURL(x.ImageURL))
				{
					Data = x,
				}).ToList();

				// NoData follows the point, not its items, so a point with an empty Items list
				// does not count as no data.
				NoData = capturePhoto == null;
			}
			catch (Exception ex)
			{
				error = true;
				CrashReporting.ReportError(ex);
			}
			finally
			{
				// Runs after both success and failure, and passes the error flag so the empty
				// state can reflect a failed load.
				UpdateNoData(error, false, L.T("No photos"), "");
			}
		}

		private string GetFooterText()
		{
			if (ImageCollectionItems?.Any() != true)
			{
				return null;
			}

			int count = ImageCollectionItems.Count;
			// For example, 1 item gives "1 photo" and 3 give "3 photos"; a null or empty list
			// gives null.
			return count == 1 ? L.T("1 photo") : String.Format(L.T("{0} photos"), count);
		}
	}
}
