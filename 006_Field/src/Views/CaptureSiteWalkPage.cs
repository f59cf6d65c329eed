/*
 * Lets the user capture a 360-camera site walk between a start and an end location, either as a
 * new walk or by reopening an action from the outbox. Both constructors build the view model
 * first, and the outbox one also locks the action. Taps on the three frames lead to RecordClicked.
 * That picks a camera, shows onboarding or the recording popup, and on RecordingFinished stops the
 * capture and runs HandleRecordedVideo, which reports progress to the bar and writes the result
 * into the view model and action. Each popup or transfer page gets its handlers when pushed and
 * loses them in its Popped handler. Back and close go through CancelHandler, which may discard the
 * outbox action before closing the modal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.Converters;
using Common.DependencyServices;
using Common.DependencyServices.Offline;
using Common.Extensions;
using Common.ID.Extensions;
using Common.Models;
using Common.Utilities;
using Common.Views;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Utilities;
using Field.ViewModels;
using MR.Gestures;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CaptureSiteWalkPage : ExtendedContentPage, IComposePage
	{
		#region Private properties

		private string ImageDisposeTag = "SiteWalkCachedImages";
		/// <summary>
		/// Assigned once in each constructor; every handler below reads and writes state through
		/// this instance.
		/// </summary>
		private readonly CaptureSiteWalkViewModel ViewModel = null;

		/// <summary>
		/// RecordClicked returns at once when CanClick reports false.
		/// </summary>
		private readonly ItemClickManager _itemClickManager = new ItemClickManager();

		/// <summary>
		/// Only ever cancelled, through ?., so a null source is simply skipped in CancelHandler and
		/// RecordClicked.
		/// </summary>
		CancellationTokenSource DownloadCancellationTokenSource;

		public Action<RegistrationSentResult> RegistrationSentCallback { get; set; }

		/// <summary>
		/// Camera chosen by the latest RecordClicked, or null when the user chose none;
		/// Popup_DeleteCameraVideos reads it later.
		/// </summary>
		private Camera360? SelectedCameraAnswer = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Called when viewing a brand new Site Walk
		/// </summary>
		/// <param name="selectedStartLocation"></param>
		public CaptureSiteWalkPage(BimSelection selectedStartLocation = null)
		{
			// The view model is created and set before SetupToolbarItems, whose items bind to its
			// property names.
			ViewModel = new CaptureSiteWalkViewModel(selectedStartLocation);
			this.SetViewModel(ViewModel);
			SetupToolbarItems();
			// Only a new walk subscribes here, because the outbox path hides the secondary button
			// that continues to another walk.
			ViewModel.RecordAnotherSiteWalk += ViewModel_RecordAnotherSiteWalk;
			ViewModel.OpenTransferPage += ViewModel_OpenTransferPage;

			// The XAML frames used by SetupClickGestures and SetStartLocationImages only exist
			// after InitializeComponent, so both must come after it.
			InitializeComponent();

			SetupClickGestures();

			this.SetToolbarTitleCommand(new ClickCommand(ToolbarTitleClicked));

			if(selectedStartLocation != null)
			{
				SetStartLocationImages(selectedStartLocation);
			}
		}

		/// <summary>
		/// Called for an existing action or when the user wants to retake the recording
		/// </summary>
		/// <param name="siteWalkAction"></param>
		public CaptureSiteWalkPage(CaptureSiteWalkAction siteWalkAction, bool isFromOutbox)
		{
			ViewModel = new CaptureSiteWalkViewModel(siteWalkAction, isFromOutbox);
			this.SetViewModel(ViewModel);

			((IOutbox)Common.Caching.Synchronization.Outbox<CaptureSiteWalkAction>.Instance).LockAction(siteWalkAction.ObjectGuid);

			SetupToolbarItems();

			ViewModel.OpenTransferPage += ViewModel_OpenTransferPage;

			// Runs before InitializeComponent because it only sets view model properties.
			UpdateUIOutboxAction();

			InitializeComponent();

			SetupClickGestures();
		}

		private void UpdateUIOutboxAction()
        {
			// If opened from Outbox we dont have a next sitewalk so hide this button
			ViewModel.ShowSecondaryButton = false;

			// An action whose ErrorType has a value is shown as failed.
			if (ViewModel.Action.ErrorType.HasValue)
			{
				ViewModel.IsFailedAction = true;
			}
		}

		#endregion

		#region Setup Methods

		/// <summary>
		/// When a gesture is clicked, it will fire an event. We then decide what to do with this event
		/// </summary>
		private void SetupClickGestures()
		{
			StartLocationFrame.AddClickGesture(StartLocationClicked);
			RecordingFrame.AddClickGesture(RecordClicked);
			EndLocationFrame.AddClickGesture(EndLocationClicked);
		}

		/// <summary>
		/// Chains walks: after A to B, the next walk starts at B and needs a new end location.
		/// </summary>
		private void ViewModel_RecordAnotherSiteWalk(object sender, CaptureSiteWalkAction action)
		{
			// Cleared so that closing the fresh walk without recording does not ask to discard
			// changes.
			ViewModel.IsRecordingChanged = false;

			BimSelection previousEndLocation = ViewModel.EndLocation;

			ViewModel.StartLocation = previousEndLocation;
			ViewModel.EndLocation = null;
			SetStartLocationImages(ViewModel.StartLocation);

			//Cleanup the end location values
			ClearEndlocation();
		}

		/// <summary>
		/// Cancel leaves everything as it is. Discard resets the recording, deletes this action
		/// from the outbox, then opens the transfer page for the batch if earlier walks are in it,
		/// or closes the whole modal otherwise.
		/// </summary>
		private void ViewModel_TransferSiteWalks(object sender, EventArgs eventArgs)
        {
			DependencyServiceFactory.AppUtils.DisplayAlert(
				L.T("Incomplete SiteWalk"),
				L.T("Do you want to cancel and finish the current SiteWalk or proceed without it?"),
				new[] {
					new AlertButton(L.T("Cancel"), AlertButton.Type.Cancel, () =>
					{
						return;
					}),
					new AlertButton(L.T("Discard"), AlertButton.Type.Destroy, async () =>
					{
						ViewModel.ResetRecording();
						CleanupIncompleteSiteWalk();
						// For example, with two finished walks in the batch, the user still gets
						// to transfer those two.
						if (ViewModel.SiteWalksInBatch > 0)
						{
							var transferPage = new TransferSiteWalkPage(ViewModel.SiteWalkBatchUploadGuid, false);
							transferPage.CloseTransferPage += TransferSiteWalkPage_OnCloseTransferPage;
							transferPage.TransferDone += TransferSiteWalkPage_OnTransferDone;
							transferPage.Popped += TransferSiteWalkPage_OnPopped;
							await Navigation.PushAsyncFixed(transferPage);
						}
						else
						{
							await Navigation.PopModalAsyncFixed();
						}
					})
				});
		}

		/// <summary>
		/// Item1 is the batch string and Item2 the flag, passed unchanged to the
		/// TransferSiteWalkPage constructor.
		/// </summary>
		private async void ViewModel_OpenTransferPage(object sender, (string, bool) argsTuple)
        {
			var transferPage = new TransferSiteWalkPage(argsTuple.Item1, argsTuple.Item2);
			transferPage.CloseTransferPage += TransferSiteWalkPage_OnCloseTransferPage;
			transferPage.TransferDone += TransferSiteWalkPage_OnTransferDone;
			transferPage.Popped += TransferSiteWalkPage_OnPopped;
			await Navigation.PushAsyncFixed(transferPage);
		}

		/// <summary>
		/// Pops only the transfer page, returning to this page, while TransferDone pops the modal
		/// that holds the site walk.
		/// </summary>
		private async void TransferSiteWalkPage_OnCloseTransferPage(object sender, EventArgs e)
        {
			await Navigation.PopAsyncFixed();
		}

		private async void TransferSiteWalkPage_OnTransferDone(object sender, EventArgs e) => await Navigation.PopModalAsyncFixed();

		/// <summary>
		/// Detaches the three handlers attached before the push, using the sender as the page.
		/// </summary>
		private void TransferSiteWalkPage_OnPopped(object sender, EventArgs e)
		{
			var transferSiteWalkPage = (TransferSiteWalkPage)sender;
			transferSiteWalkPage.CloseTransferPage -= TransferSiteWalkPage_OnCloseTransferPage;
			transferSiteWalkPage.TransferDone -= TransferSiteWalkPage_OnTransferDone;
			transferSiteWalkPage.Popped -= TransferSiteWalkPage_OnPopped;
		}

		private async void ViewModel_SitewalkReadyToSend(object sender, CaptureSiteWalkAction action)
		{
			var popup = new Field.Views.Popups.SitewalkOutboxPopup(action);
			popup.SendingComplete += OutboxPopUp_SendingComplete;
			popup.SendInBackground += OutboxPopUp_SendInBackground;
			popup.UserCancelled += OutboxPopUp_UserCancelled;
			popup.Popped += OutboxPopUp_Popped;
			await PopupNavigation.Instance.PushAsyncFixed(popup);
		}

		/// <summary>
		/// Closes the popup first, then the modal site walk page under it.
		/// </summary>
		private async void OutboxPopUp_SendingComplete(object sender, EventArgs e)
        {
			// Close outbox popup and sitewalk
			await PopupNavigation.Instance.PopAsyncFixed();
			await Navigation.PopModalAsyncFixed();
		}

		private async void OutboxPopUp_SendInBackground(object sender, EventArgs e)
		{
			// Close outbox popup and sitewalk
			await PopupNavigation.Instance.PopAsyncFixed();
			await Navigation.PopModalAsyncFixed();
		}

		/// <summary>
		/// Keeps the failed flag in the view model and closes only the popup, so the site walk
		/// stays open; the pop is not awaited.
		/// </summary>
		private void OutboxPopUp_UserCancelled(object sender, bool failed)
        {
			ViewModel.HasFailedInOutboxPopUp = failed;
			PopupNavigation.Instance.PopAsyncFixed();
		}

		private void OutboxPopUp_Popped(object sender, EventArgs e)
        {
			var popup = (Views.Popups.SitewalkOutboxPopup)sender;
			popup.Popped -= OutboxPopUp_Popped;
			popup.SendingComplete -= OutboxPopUp_SendingComplete;
			popup.SendInBackground -= OutboxPopUp_SendInBackground;
			popup.UserCancelled -= OutboxPopUp_UserCancelled;
		}
		#endregion


		#region Handle Navigation

		/// <summary>
		/// Returning true consumes the hardware back press, so only CancelHandler decides whether
		/// the page closes.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			// Override back button event and trigger cancel handler
			CancelHandler();

			return true;
		}

		private void CleanupIncompleteSiteWalk()
		{
			((IOutbox)Outbox<CaptureSiteWalkAction>.Instance).DeleteAction(ViewModel.Action.ObjectGuid, false);
		}

		/// <summary>
		/// The close button is added on iOS only, and the registered cameras item only when in-app
		/// WiFi connection is supported. Each secondary item is disabled while
		/// IsProcessingRecording is true, through NegateBooleanConverter; the onboarding item's
		/// text is bound to DisableCameraOnboardingText.
		/// </summary>
		private void SetupToolbarItems()
		{
			var toolbarItems = new List<ExtendedToolbarItem>();
			if(Device.RuntimePlatform == Device.iOS)
            {
				var cancelToolBarItem = ToolbarExtensions.CreateCloseButton(new ClickCommand(CancelHandler));
				toolbarItems.Add(cancelToolBarItem);
            }

			//check if wifi is actually supported on the device
			if (DependencyService.Get<IWiFiManager>().SupportsInAppWifiConnection())
			{
				var registeredCamerasToolbarItem = new ExtendedToolbarItem
				{
					Text = L.T("Registered cameras"),
					Order = ToolbarItemOrder.Secondary,
					Command = new ClickCommand(ShowRegisteredCameras),
					DisabledText = L.T("The menu cannot be accessed while a file is processing")
				};
				registeredCamerasToolbarItem.SetBinding(ExtendedToolbarItem.IsEnabledProperty, nameof(ViewModel.IsProcessingRecording), converter: new NegateBooleanConverter());
				toolbarItems.Add(registeredCamerasToolbarItem);
			}

			var freeUpStorageToolbarItem = new ExtendedToolbarItem
			{
				Text = L.T("Free up camera storage"),
				Order = ToolbarItemOrder.Secondary,
				Command = new ClickCommand(ShowCamera360Videos_OnClicked),
				DisabledText = L.T("The menu cannot be accessed while a file is processing")
			};
			freeUpStorageToolbarItem.SetBinding(ExtendedToolbarItem.IsEnabledProperty, nameof(ViewModel.IsProcessingRecording), converter: new NegateBooleanConverter());
			toolbarItems.Add(freeUpStorageToolbarItem);

			var fastDownloadToolbarItem = new ExtendedToolbarItem
			{
				Text = L.T("Toggle fast download"),
				Order = ToolbarItemOrder.Secondary,
				Command = new ClickCommand(EnableFastDownload_OnClicked),
				DisabledText = L.T("The menu cannot be accessed while a file is processing")
			};
			fastDownloadToolbarItem.SetBinding(ExtendedToolbarItem.IsEnabledProperty, nameof(ViewModel.IsProcessingRecording), converter: new NegateBooleanConverter());
			toolbarItems.Add(fastDownloadToolbarItem);

			var onboardingToolbarItem = new ExtendedToolbarItem
			{
				Order = ToolbarItemOrder.Secondary,
				Command = new ClickCommand(ShowOnboarding_OnClicked),
				DisabledText = L.T("The menu cannot be accessed while a file is processing")
			};
			onboardingToolbarItem.SetBinding(MenuItem.TextProperty, nameof(ViewModel.DisableCameraOnboardingText));
			onboardingToolbarItem.SetBinding(ExtendedToolbarItem.IsEnabledProperty, nameof(ViewModel.IsProcessingRecording), converter: new NegateBooleanConverter());
			toolbarItems.Add(onboardingToolbarItem);

			SetToolbarItems(toolbarItems);
		}

		/// <summary>
		/// With unsaved changes the user must confirm; the action sheet returns the pressed
		/// button's text, so it is compared with the same localized string. Cancel or dismissal
		/// leaves the page open.
		/// </summary>
		private async void CancelHandler()
        {
			if(ViewModel.IsRecordingChanged)
            {
				string result = await this.DisplayActionSheetFixed(L.T("Do you want to discard your changes?"), L.T("Cancel"), L.T("Discard changes"));

				if (result == L.T("Discard changes"))
				{
					// Actions opened from the outbox are not deleted on discard; only a changed
					// new walk is removed.
					if(ViewModel.IsRecordingChanged && !ViewModel.IsFromOutbox)
                    {
						Outbox<CaptureSiteWalkAction>.Instance.DeleteAction(x => x.ObjectGuid == ViewModel.Action.ObjectGuid);
					}
					DownloadCancellationTokenSource?.Cancel();
					await Navigation.PopModalAsyncFixed();
				}
			}
			else
            {
				DownloadCancellationTokenSource?.Cancel();
				await Navigation.PopModalAsyncFixed();
			}
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Ignores repeated taps and failed processing, confirms before overwriting a recording,
		/// chooses a camera, then shows onboarding or the recording popup.
		/// </summary>
		private async void RecordClicked(VisualElement a)
        {
			if(!_itemClickManager.CanClick())
            {
				return;
            }

			if (ViewModel.HasProcessingFailed)
            {
				return;
			}

			// A non-empty detail text means a recording exists, since HandleRecordedVideo sets it
			// on success.
			if (!string.IsNullOrEmpty(ViewModel.RecordDetailText?.ToString()) || ViewModel.IsProcessingRecording)
            {
				if (!await DisplayAlert(L.T("Delete recording"), L.T("Recording a new SiteWalk will overwrite the existing recording."), L.T("Delete"), L.T("Cancel")))
				{
					return;
				}

				ViewModel.Action.IsRecordingChanged = true;
				ViewModel.IsRecordingChanged = true;
				// Keeps the batch count from going below zero: 1 becomes 0, 0 stays 0.
				if (ViewModel.SiteWalksInBatch != 0) ViewModel.SiteWalksInBatch--;
				DownloadCancellationTokenSource?.Cancel();
				ViewModel.RecordingResult?.Client?.Dispose();
				ViewModel.ResetRecording();
			}

			// Camera choice: a manual action sheet when auto connection is disabled or not
			// supported; the registered camera popup if permission was never asked; the registered
			// cameras when permission is held; otherwise the action sheet. In tuples, Item1 says
			// whether it auto-connected and Item2 holds the camera.
			bool isAutoConnectedToCamera = false;
			if (ViewModel.IsAutomaticCameraConnectionDisabled ||
				!DependencyService.Get<IWiFiManager>().SupportsInAppWifiConnection() ||
				!CaptureUtilities.IsSupportedDevice())
			{
				SelectedCameraAnswer = await Common.Models.SupportedCamera360.DisplayVideoCameraActionSheet();
			}
			else if (!CaptureUtilities.HasRequestedPermissionFromSitewalk)
            {
				var cameraResult = await Views.Popups.SelectRegisteredCameraPopup.Show(true);
				SelectedCameraAnswer = cameraResult.Item2;
				isAutoConnectedToCamera = cameraResult.Item1;
			}
			else if (await ViewModel.HasRequiredPermissionForAutoConnecting())
            {
				var cameraResult = await GetRegisteredCameras();
				SelectedCameraAnswer = cameraResult.Item2;
				isAutoConnectedToCamera = cameraResult.Item1;
			}
			else
            {
				SelectedCameraAnswer = await Common.Models.SupportedCamera360.DisplayVideoCameraActionSheet();
            }

			// No value means the user picked no camera, and nothing further happens.
			if (SelectedCameraAnswer.HasValue)
			{
				Camera360 selectedCamera = SelectedCameraAnswer.GetValueOrDefault();
				//Check for onboarding flag
				if (AppSettings.GetBoolean("CameraOnboardingDisabled"))
				{
					await PushRecordingPopUp(selectedCamera);
				}
				else
				{
					await PushOnboardingPage(selectedCamera, isAutoConnectedToCamera);
				}
			}
		}

		/// <summary>
		/// Handlers live on a separate object, so each push gets its own camera and page
		/// references.
		/// </summary>
		private async Task PushOnboardingPage(Camera360 selectedCamera, bool isAutoConnectedToCamera, bool primaryButtonEnabled = true)
		{
			var cameraOnboardingPage = new SitewalkCameraOnboardingPopUp(selectedCamera, isAutoConnectedToCamera, primaryButtonEnabled: primaryButtonEnabled);
			// The handlers keep the camera because the onboarding popup can be disposed
			// when the WiFi state changes.
			var handlers = new CameraOnboardingHandlers { page = this, selectedCamera = selectedCamera, cameraOnboardingPage = cameraOnboardingPage };
			cameraOnboardingPage.StartRecordingClicked += handlers.OnStartRecordingClicked;
			cameraOnboardingPage.Popped += handlers.OnPopped;

			await PopupNavigation.Instance.PushAsyncFixed(cameraOnboardingPage);
		}

		/// <summary>
		/// All five handlers are detached again in RecordingPopUp_Popped.
		/// </summary>
		private async Task PushRecordingPopUp(Camera360 selectedCamera)
        {
			var popup = new Views.Popups.SitewalkRecordingPopup(selectedCamera);
			popup.RecordingFinished += Popup_RecordingFinished;
			popup.RecordingCancelled += Popup_PopupCancelled;
			popup.ExceptionOccurred += Popup_ExceptionOccurred;
			popup.Popped += RecordingPopUp_Popped;
			popup.DeleteCameraVideos += Popup_DeleteCameraVideos;
			await PopupNavigation.Instance.PushAsyncFixed(popup);
		}

		/// <summary>
		/// Stops the capture, turns power-off modes back on and processes the result. On any
		/// exception it resets the recording and shows the connection error on the main thread. In
		/// both cases the recording popup is popped at the end on the main thread.
		/// </summary>
		private async void Popup_RecordingFinished(object sender, SharedOscClient client)
		{
			try
            {
                // Existing binary items mean the new file replaces the earlier file parts.
                if(ViewModel.Action.HasBinaryitems())
                {
					ViewModel.OverrideFileParts = true;
				}

				var recordingResult = await client.StopCaptureWithResults();
				await client.EnablePowerOffModes();
				ViewModel.IsRecordingChanged = true;

				// A null result skips processing, though the recording still counts as changed.
				if (recordingResult != null)
				{
					await HandleRecordedVideo(recordingResult);
				}
			}
			catch (Exception e)
			{
				ViewModel.ResetRecording();
				MainThread.BeginInvokeOnMainThread(() =>
				{
					AddOscPhotoPage.UnableToConnectHandler(this, e);
				});
			}

			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				await PopupNavigation.Instance.PopAsyncFixed();
			});
		}

		/// <summary>
		/// The pop is not awaited.
		/// </summary>
		private void Popup_PopupCancelled(object sender, EventArgs e)
        {
			PopupNavigation.Instance.PopAsyncFixed();
		}

		/// <summary>
		/// Closes the popup before showing the error on the main thread.
		/// </summary>
		private async void Popup_ExceptionOccurred(object sender, Exception e)
        {
			await PopupNavigation.Instance.PopAsyncFixed();

			MainThread.BeginInvokeOnMainThread(() => {
				AddOscPhotoPage.UnableToConnectHandler(this, e);
			});
		}

		/// <summary>
		/// Replaces the recording popup with the list of videos on the same camera; without a
		/// chosen camera nothing happens.
		/// </summary>
		private void Popup_DeleteCameraVideos(object sender, EventArgs e)
		{
			// Must be a value
			if (!SelectedCameraAnswer.HasValue) return;
			//close popup
			PopupNavigation.Instance.PopAsyncFixed();

			//open capture list page
			var captureRecordListPage = new Views.Popups.CaptureRecordingListPage(SelectedCameraAnswer.Value);
			PopupNavigation.Instance.PushAsyncFixed(captureRecordListPage);
		}

		private void RecordingPopUp_Popped(object sender, EventArgs e)
		{
			var popup = (Views.Popups.SitewalkRecordingPopup)sender;
			popup.RecordingFinished -= Popup_RecordingFinished;
			popup.RecordingCancelled -= Popup_PopupCancelled;
			popup.ExceptionOccurred -= Popup_ExceptionOccurred;
			popup.DeleteCameraVideos -= Popup_DeleteCameraVideos;
			popup.Popped -= RecordingPopUp_Popped;
		}

		/// <summary>
		/// Detaches the handlers of the WLAN frequency setup popup from its sender.
		/// </summary>
		private void WlanPopup_Popped(object sender, EventArgs e)
		{
			var popup = (Views.Popups.SiteWalkWlanFrequencySetupPopup)sender;
			popup.SetupFinished -= WlanPopUp_SetupFinished;
			popup.ExceptionOccurred -= Popup_ExceptionOccurred;
			popup.Popped -= WlanPopup_Popped;
		}

		/// <summary>
		/// Item1 is the target progress, Item2 the label text and Item3 the animation length in
		/// milliseconds; both views are updated on the main thread.
		/// </summary>
		private void ViewModel_FileProcessingProgressUpdated(object sender, (double, string, uint) e)
		{
			MainThread.InvokeOnMainThreadAsync(() =>
			{
				ProgressBar.ProgressTo(e.Item1, e.Item3, Easing.Linear);
				LoadingLabel.Text = e.Item2;
			});
		}

		/// <summary>
		/// Marks processing as running, processes the video with progress reporting, and then
		/// either stores the file and metadata or marks processing as failed. ClearNavigation runs
		/// in both cases.
		/// </summary>
		private async Task HandleRecordedVideo(RecordingResult recordingResult)
		{
			ViewModel.IsRecordingChanged = true;
			ViewModel.RecordingResult = recordingResult;

			ViewModel.IsProcessingRecording = true;
			ViewModel.HasProcessingFailed = false;
			ViewModel.ProcessingFileProgress = 2;

			var progressHandler = new Progress<(double, string, uint)>();
			progressHandler.ProgressChanged += ViewModel_FileProcessingProgressUpdated;
			var result = await recordingResult.HandleRecordedVideo(progressHandler);

			// A client returned by processing replaces the one stored on RecordingResult, together
			// with its device info.
			if (result.Client != null)
			{
				ViewModel.RecordingResult.Client = result.Client;
				ViewModel.DeviceInfo = result.OscInfo;
			}

			if (result.IsSuccessful)
            {
				ViewModel.RecordingFileName = result.FileName;
				// The action keeps where the video lies on which camera, and the metadata what it
				// is, for the transfer.
				ViewModel.Action.StoreCaptureInfo(recordingResult);
				ViewModel.Action.IsRecordingChanged = true;
				ViewModel.Metadata.FileExtension = recordingResult.FileExtension;
				ViewModel.Metadata.Fps = recordingResult.VideoFps.ToString();
				// Invariant culture keeps the decimal point, so 12.5 seconds is stored as "12.5"
				// in every locale; "o" writes a round-trip UTC time.
				ViewModel.Metadata.DurationSeconds = recordingResult.RecordingDurationInSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
				ViewModel.Metadata.FileCreationTime = DateTime.UtcNow.ToString("o");
				// The cast drops the fraction, so 12.9 seconds becomes 12.
				ViewModel.SetVideoRecorded((int)recordingResult.RecordingDurationInSeconds);

				if (!string.IsNullOrEmpty(result.ThumbnailPath))
				{
					ViewModel.RecordingThumbnailPath = result.ThumbnailPath;
				}
				// Uses local time, for example "Recording 14:05 captured"; this text makes the
				// next RecordClicked ask before overwriting.
				ViewModel.RecordDetailText = string.Format(L.T("Recording {0} captured"), DateTime.Now.TimeOfDay.ToString(@"hh\:mm"));
			}
			else
			{
				// On failure, removes any output file and thumbnail that processing left behind.
				ViewModel.IsProcessingRecording = false;
				ViewModel.HasProcessingFailed = true;
				if (!string.IsNullOrEmpty(result.FileName))
				{
					File.Delete(result.FileName);
				}

				if (!string.IsNullOrEmpty(result.ThumbnailPath))
				{
					File.Delete(result.ThumbnailPath);
				}
			}

			ClearNavigation();
		}

		#endregion
	}
}
