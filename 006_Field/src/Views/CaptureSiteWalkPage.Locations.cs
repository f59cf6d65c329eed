/*
 * Manages the site-walk page's start and end locations and several camera and toolbar actions. A
 * location is picked on a pushed DrawingPage: its LocationSelected handler pops the page, stores
 * the BimSelection in the view model, sets IsLocationChanged and rebuilds that location's
 * thumbnail row, and its Popped handler detaches both handlers. Choosing a start on a different
 * drawing than the current end clears the end, and the end can only be picked while the start
 * label is shown. Teardown in DisposePage unlocks the outbox action, detaches events and gestures
 * and frees the thumbnails by their shared dispose tag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Controls.CarouselView;
using Common.Extensions;
using Common.Managers;
using Common.Models;
using Common.Styles;
using Common.Utilities;
using Field.Caching.Synchronization;
using Field.Managers;
using Field.Models;
using Field.Utilities;
using Field.ViewModels;
using Field.Views.Popups;
using MR.Gestures;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.Compression;
using Syncfusion.Pdf.Parsing;
using Syncfusion.XForms.PdfViewer;
using Xamarin.Forms;
using SelectionMode = Field.ViewModels.SelectionMode;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Field.Views
{
	public partial class CaptureSiteWalkPage : ExtendedContentPage, IComposePage
	{
		private async void StartLocationClicked(VisualElement a)
		{
			DrawingPage page = new DrawingPage(ViewModel.StartLocation, ViewModel.EndLocation, SelectionMode.StartLocation);
			// Both handlers are attached before the push and removed in the Popped handler, so
			// each drawing page holds no reference back to this page once it leaves.
			page.LocationSelected += DrawingPage_OnStartLocationSelected;
			page.Popped += DrawingPageForStartLocation_OnPopped;

			await Navigation.PushAsyncFixed(page);

			OnPropertyChanged(nameof(ViewModel.PrimaryButtonText));
		}

		private void DrawingPageForStartLocation_OnPopped(object sender, EventArgs e)
		{
			// The cast holds because only DrawingPage instances subscribe to this handler.
			DrawingPage page = (DrawingPage) sender;
			page.LocationSelected -= DrawingPage_OnStartLocationSelected;
			page.Popped -= DrawingPageForStartLocation_OnPopped;
		}

		private void DrawingPage_OnStartLocationSelected(object sender, BimSelection selection)
		{
			// The pop is not awaited, so the view model is updated while the drawing page is still
			// leaving.
			Navigation.PopAsyncFixed();

			ViewModel.StartLocation = selection;

			ViewModel.IsLocationChanged = true;

			// With no end location the right side is null. It then differs from any non-null
			// ExternalID and ClearEndlocation runs on an already empty row. Example: start on
			// drawing A with end on B clears the end, while start and end both on A keep it.
			if (ViewModel.StartLocation.BimDrawing.ExternalID != ViewModel.EndLocation?.BimDrawing.ExternalID)
			{
				ClearEndlocation();
			}

			this.SetStartLocationImages(selection);

			OnPropertyChanged(nameof(ViewModel.PrimaryButtonText));
		}

		/// <summary>
		/// Clears the end location from the view model and from the screen together, so the
		/// thumbnails never show a location the view model no longer holds.
		/// </summary>
		public void ClearEndlocation()
		{
			ViewModel.EndLocation = null;
			this.EndLocationImageStackLayout.Children.Clear();
			this.EndLocationImageFrame.IsVisible = false;
		}

		/// <summary>
		/// Replaces any earlier thumbnails, tile view first and cube view second, each added only
		/// when its bytes exist. The frame is shown even when both are null, leaving an empty
		/// frame.
		/// </summary>
		public void SetStartLocationImages(BimSelection selection)
		{
			this.StartLocationImageStackLayout.Children.Clear();
			if (selection.TileViewScreenshotBytes != null)
			{
				CachedImage icon = CreateCachedImageForScreenShot(selection.TileViewScreenshotBytes);
				this.StartLocationImageStackLayout.Children.Add(icon);
			}

			if (selection.CubeViewScreenshotBytes != null)
			{
				CachedImage icon = CreateCachedImageForScreenShot(selection.CubeViewScreenshotBytes);
				this.StartLocationImageStackLayout.Children.Add(icon);
			}
			this.StartLocationImageFrame.IsVisible = true;
		}

		private async void EndLocationClicked(VisualElement a)
		{
			// ShowStartLocationLabel is the check that a start location exists; without one only
			// an alert is shown and no drawing page opens.
			if (ViewModel.ShowStartLocationLabel)
			{
				DrawingPage page = new DrawingPage(ViewModel.StartLocation, ViewModel.EndLocation, SelectionMode.EndLocation);
				page.LocationSelected += DrawingPage_OnEndLocationSelected;
				page.Popped += DrawingPageForEndLocation_OnPopped;

				await Navigation.PushAsyncFixed(page);
			}
			else
			{
				await DisplayAlert(L.T("Choose start location first"), L.T("Place the start location of your SiteWalk before selecting the end location"), L.T("OK"));
			}
		}

		private void DrawingPageForEndLocation_OnPopped(object sender, EventArgs e)
		{
			DrawingPage page = (DrawingPage) sender;
			page.LocationSelected -= DrawingPage_OnEndLocationSelected;
			page.Popped -= DrawingPageForEndLocation_OnPopped;
		}

		private void DrawingPage_OnEndLocationSelected(object sender, BimSelection selection)
		{
			// Unlike the start handler, this one does no drawing comparison and raises no
			// PrimaryButtonText change.
			Navigation.PopAsyncFixed();

			ViewModel.EndLocation = selection;

			ViewModel.IsLocationChanged = true;
			this.SetEndLocationImages(selection);
		}

		/// <summary>
		/// Same steps as SetStartLocationImages, applied to the end location's row and frame.
		/// </summary>
		public void SetEndLocationImages(BimSelection selection)
		{
			this.EndLocationImageStackLayout.Children.Clear();
			if (selection.TileViewScreenshotBytes != null)
			{
				CachedImage icon = CreateCachedImageForScreenShot(selection.TileViewScreenshotBytes);
				this.EndLocationImageStackLayout.Children.Add(icon);
			}

			if (selection.CubeViewScreenshotBytes != null)
			{
				CachedImage icon = CreateCachedImageForScreenShot(selection.CubeViewScreenshotBytes);
				this.EndLocationImageStackLayout.Children.Add(icon);
			}
			this.EndLocationImageFrame.IsVisible = true;
		}

		private CachedImage CreateCachedImageForScreenShot(byte[] bytes)
		{
			// The factory opens a new MemoryStream over the same array on each read, so the image
			// can be reloaded; the array must stay unchanged while the image exists.
			ImageSource source = ImageSource.FromStream(() => new System.IO.MemoryStream(bytes));

			// Every thumbnail gets ImageDisposeTag, which lets DisposePage release them all with
			// one call.
			var icon = new CachedImage
			{
				Source = source,
				WidthRequest = 100,
				DownsampleToViewSize = true,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.End,
				BackgroundColor = CalbedexColors.White,
				Aspect = Aspect.AspectFit,
				DisposeTag = this.ImageDisposeTag,
				Margin = new Thickness(0)
			};

			return icon;
		}

		private void ToolbarTitleClicked()
		{
			// The popup is built and pushed on the main thread because it is UI work.
			Device.BeginInvokeOnMainThread(() =>
			{
				var registrationTypesPage = new SelectRegistrationTypePage(0, null, RegistrationType.CaptureSiteWalk, null, this.RegistrationSentCallback, false, null, null, null, false, false)
				{
					ParentPage = this,
					ConfirmBeforeSelection = ViewModel.IsChanged
				};
				PopupNavigation.Instance.PushAsyncFixed(registrationTypesPage);
			});
		}

		private async void ShowRegisteredCameras()
		{
			await SelectRegisteredCameraPopup.Show(canConnect: false);
		}
		private async void ShowCamera360Videos_OnClicked()
		{
			// A null result means no camera was chosen, so nothing is opened.
			var selected360Camera = await SupportedCamera360.DisplayVideoCameraActionSheet();
			if (selected360Camera == null)
			{
				return;
			}

			CaptureRecordingListPage page = new CaptureRecordingListPage(selected360Camera.Value);
			Navigation.PushPopupAsyncFixed(page);
		}
		private async void EnableFastDownload_OnClicked()
		{
			var answer = await SupportedCamera360.DisplayVideoCameraActionSheet();

			// The answer is stored in the page's field even when null, replacing any earlier
			// camera choice.
			SelectedCameraAnswer = answer;

			if (SelectedCameraAnswer != null)
			{
				var selectedCamera = SelectedCameraAnswer.GetValueOrDefault();

				var page = new SiteWalkWlanFrequencySetupPopup(selectedCamera);

				// When setup finishes, WlanPopUp_SetupFinished pops the popup.
				page.SetupFinished += WlanPopUp_SetupFinished;
				page.ExceptionOccurred += Popup_ExceptionOccurred;
				page.Popped += WlanPopup_Popped;

				await PopupNavigation.Instance.PushAsyncFixed(page);
			}
		}

		private void WlanPopUp_SetupFinished(object sender, EventArgs e)
		{
			PopupNavigation.Instance.PopAsyncFixed();
		}

		/// <summary>
		/// An existing view model connection returns (true, camera) without any UI; otherwise the
		/// registered-camera popup's pair is passed through unchanged.
		/// </summary>
		private async Task<(bool, Camera360?)> GetRegisteredCameras()
		{
			System.Diagnostics.Debug.WriteLine("Getting camers from manager");

			Camera360? registeredCamera = await this.ViewModel.GetExistingCameraConnection();

			if (registeredCamera != null)
			{
				System.Diagnostics.Debug.WriteLine("Selected a camera");
				return (true, registeredCamera);
			}
			else
			{
				var selection = await SelectRegisteredCameraPopup.Show();
				return (selection.Item1, selection.Item2);
			}
		}

		private async void ShowOnboarding_OnClicked()
		{
			var selected360Camera = await SupportedCamera360.DisplayVideoCameraActionSheet();
			if (selected360Camera != null)
			{
				await this.PushOnboardingPage(selected360Camera.Value, false);
			}
		}
		private async void ChangeCameraConnectionMethod_OnClicked()
		{
			// The flag changes only when the user confirms; Cancel leaves it as it was.
			if (this.ViewModel.IsAutomaticCameraConnectionDisabled)
			{
				if (await this.DisplayAlert(L.T("Enable automatic connection"), L.T("Allows connection to the 360 camera through the app. Automatic connection requires location permission."), L.T("Enable"), L.T("Cancel")))
				{
					this.ViewModel.IsAutomaticCameraConnectionDisabled = false;
				}
			}
			else
			{
				if (await this.DisplayAlert(L.T("Disable automatic connection"), L.T("Disables automatic connection to the camera 360 through the app."), L.T("Disable"), L.T("Cancel")))
				{
					this.ViewModel.IsAutomaticCameraConnectionDisabled = true;
				}
			}
		}
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			//This is a workaround for the new carousel bug where height is to large on android at the first try. The bug is still there. This workaround only works when it is called after page is visible.
			if (Device.RuntimePlatform == Device.Android)
			{
				// Switching to Vertical and back leaves the orientation as it was but makes the
				// carousel lay out again.
				HelpTextItemCarouselView.Orientation = CarouselViewOrientation.Vertical;
				HelpTextItemCarouselView.Orientation = CarouselViewOrientation.Horizontal;
			}
		}
		protected override void DisposePage()
		{
			// Releases this page's lock on its outbox action, identified by the action's
			// ObjectGuid.
			base.DisposePage();
			Outbox<CaptureSiteWalkAction>.Instance.UnlockAction(this.ViewModel.Action.ObjectGuid);

			this.ViewModel.RecordAnotherSiteWalk -= ViewModel_RecordAnotherSiteWalk;
			this.ViewModel.OpenTransferPage -= ViewModel_OpenTransferPage;
			this.StartLocationFrame.RemoveAllClickGestures();
			this.RecordingFrame.RemoveAllClickGestures();
			this.EndLocationFrame.RemoveAllClickGestures();
			this.DownloadCancellationTokenSource?.Dispose();
			// Frees every thumbnail made by CreateCachedImageForScreenShot, since they all carry
			// this tag.
			CachedImage.DisposeImagesWithTag(this.ImageDisposeTag);
		}

	}
}
