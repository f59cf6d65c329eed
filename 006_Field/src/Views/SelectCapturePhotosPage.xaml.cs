/*
 * Lets the user pick photos from a capture album and hands them back as photo files through the
 * callback passed to the constructor. A long press on a tile opens that one image in a modal
 * gallery. Done with nothing selected just closes the page. Otherwise the selected images are
 * fetched through the cache with five passed as the concurrency count, turned into photo files,
 * and any failures are reported before the page closes and the callback runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Caching;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Common.ViewModels;
using Common.Views;
using Common.Views.Popups;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Field.Views
{
	public partial class SelectCapturePhotosPage : ExtendedContentPage
	{
		readonly SelectCapturePhotosViewModel ViewModel;
		readonly Action<List<DocumentFile>> OnPhotosSelected;
		public SelectCapturePhotosPage(APP_CaptureCompactItem photoAlbum, Action<List<DocumentFile>> onPhotosSelected)
		{
			// The view model is built from the album and set as the binding context before
			// InitializeComponent runs.
			ViewModel = new SelectCapturePhotosViewModel(photoAlbum);
			BindingContext = ViewModel;
			OnPhotosSelected = onPhotosSelected;
			InitializeComponent();
			On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
			SetupToolbarItems();
		}

		/// <summary>
		/// Long press opens a preview of the pressed item and does not change the selection.
		/// </summary>
		void ImageCollectionView_OnItemLongPressed(object sender, ImageCollectionItem item)
		{
			var captureItem = (APP_CaptureItem)item.Data;
			AppUtils.PerformHapticFeedback(HapticFeedbackLevel.LongPress);
			ShowGalleryPage(captureItem);
		}

		void SetupToolbarItems()
		{
			var doneButton = new ExtendedToolbarItem
			{
				Text = L.T("Done"),
				Order = ToolbarItemOrder.Primary,
				Command = new ClickCommand(Add_OnClicked)
			};
			SetToolbarItems(doneButton);
		}

		void Add_OnClicked()
		{
			// An empty selection closes the page without calling OnPhotosSelected.
			if (!ImageCollectionView.SelectedItems.Any())
			{
				CancelHandler();
				return;
			}
			GetSelectedPhotos();
		}

		async void CancelHandler()
		{
			await Navigation.PopModalAsyncFixed(true);
		}

		async void ShowGalleryPage(APP_CaptureItem item)
		{
			var galleryItem = new GalleryItem(FieldUtilities.GetURL(item.ImageURL), item.CreationDate.ToString());
			var galleryItems = new List<GalleryItem> { galleryItem };
			var galleryPage = new GalleryPage(galleryItem.ImageURL, galleryItems);
			galleryPage.Closed += GalleryPage_CloseHandler;
			await Navigation.PushModalAsyncFixed(galleryPage, true);
		}

		/// <summary>
		/// Unsubscribes first so the handler is not left attached to the closed page, then
		/// dismisses the gallery through the gallery's own navigation.
		/// </summary>
		void GalleryPage_CloseHandler(object sender, EventArgs e)
		{
			var page = (GalleryPage)sender;
			page.Closed -= GalleryPage_CloseHandler;
			page.Navigation.PopModalAsyncFixed(true);
		}

		/// <summary>
		/// Downloads run on thread-pool tasks while this method awaits them all, so the popup stays
		/// up until every download has finished or failed.
		/// </summary>
		async void GetSelectedPhotos()
		{
			LoadingPopup.Show(L.T("Loading..."));
			var selectedItemsCount = ImageCollectionView.SelectedItems.Count;
			// Each result goes into the slot matching its position in the selection, so the files
			// keep selection order even when downloads finish out of order; a failed item leaves
			// its slot null.
			var documentFiles = new PhotoFile[selectedItemsCount];
			int failed = 0;
			await CalbedexUtil.RunConcurrently(ImageCollectionView.SelectedItems.Select((item, index) => (Func<Task>)(() => Task.Run(async () =>
			{
				var url = FieldUtilities.GetURL((item.Data as APP_CaptureItem)?.ImageURL);
				try
				{
					var result = await DataCache.Instance.GetOrDownload(url);
					var documentFile = DependencyService.Get<IPhotoUtil>().CreatePhotoFile(result.GetBytes(), FileType.Photo);
					documentFiles[index] = documentFile;
				}
				catch
				{
					// Several tasks can fail at the same time, so the counter is incremented
					// atomically.
					Interlocked.Increment(ref failed);
				}
			}))).ToList(), 5);
			LoadingPopup.Hide();

			var photosSelected = true;
			if (failed > 0)
			{
				// Worked example: with 3 selected and 1 failed, allFailed is false and the title
				// reads "1 of 3 photos could not be downloaded"; with 1 selected and 1 failed, the
				// singular title is used.
				var allFailed = selectedItemsCount == failed;
				string title;
				if (allFailed && failed == 1)
				{
					title = L.T("The selected photo could not be downloaded");
				}
				else if (allFailed && failed > 0)
				{
					title = L.T("The selected photos could not be downloaded");
				}
				else
				{
					title = $"{L.T("{0} of {1} photos could not be downloaded").FormatWith(failed, selectedItemsCount)}";
				}
				// The connection hint is shown only when no internet is available.
				var detail = AppUtils.IsInternetAvailable ? null : L.T("Please check your internet connection.");
				// If every download failed there is nothing to return, so the alert only offers
				// OK. A partial failure lets the user continue with the photos that did download.
				if (allFailed)
				{
					photosSelected = false;
					await DisplayAlert(title, detail, L.T("OK"));
				}
				else
				{
					photosSelected = await DisplayAlert(title, detail, L.T("Continue"), L.T("Cancel"));
				}
			}
			if (photosSelected)
			{
				CancelHandler();
				// Null slots left by failed downloads are dropped, so the callback receives only
				// the photos that were created.
				OnPhotosSelected?.Invoke(documentFiles.Where(x => x != null).AsDocumentFiles());
			}
		}
	}
}
