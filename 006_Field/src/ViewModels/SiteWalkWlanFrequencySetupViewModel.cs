/*
 * Runs a popup that switches a 360 camera's WLAN between 5 GHz and 2.4 GHz. The constructor shows
 * a connecting state and starts ConnectToCamera on a background task. That method initialises a
 * SharedOscClient for video, reads whether 5 GHz is on and, if the device supports 5 GHz, offers
 * to turn it on or off. The action button runs Toggle5GHzHandler, which flips the frequency and
 * then asks for a camera restart. Closing buttons raise SetupFinished. Failures raise
 * ExceptionOccurred with the client's connection exception.
 */
using System;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Enums;
using Common.Models;
using Common.Utilities;
using Field.ViewModels.Popups;
using Xamarin.Forms;

namespace Field.ViewModels
{
	public class SiteWalkWlanFrequencySetupViewModel : SiteWalkPopupViewModelBase
	{
		public event EventHandler SetupFinished;
		public event EventHandler<Exception> ExceptionOccurred; 

		readonly Camera360 SelectedCamera;
		SharedOscClient VideoRecordingClient;

		bool IsClientInitialized;
		bool Is5GHzEnabled;

		public SiteWalkWlanFrequencySetupViewModel(Camera360 selectedCamera)
		{
			SelectedCamera = selectedCamera;

			SetConnectingToCamera();
			CancelCommand = new ClickCommand(ClosePopupHandler);
			// The task is not awaited; ConnectToCamera catches its own exceptions and reports them
			// through the popup state or events.
			Task.Run(ConnectToCamera);
		}

		public async Task ConnectToCamera()
		{
			var client = new SharedOscClient(SelectedCamera);
			try
			{
				// The client is stored before Init, so InvokeExceptionOccurred can read its
				// CameraConnectionException when Init fails.
				VideoRecordingClient = client;

				IsClientInitialized = await VideoRecordingClient.Init(CaptureType.Video);
				
				if (!IsClientInitialized)
				{
					InvokeExceptionOccurred();
					return;
				}

				IsBusy = false;

				Is5GHzEnabled = await VideoRecordingClient.Is5GHzEnabled();

				// When the device lacks 5 GHz, no prompt or action button is set up.
				if(!Is5GHzAvailableForDevice())
					return;

				// If 5 GHz is on, the popup offers to turn it off; otherwise it offers to turn it
				// on.
				if(Is5GHzEnabled)
					SetDisableFastDownload();
				else
					SetEnableFastDownload();
			}
			catch (ArgumentException)
			{
				// An ArgumentException is shown as camera not found. A cancellation is ignored
				// silently.
				SetCameraNotFound();
			}
			catch (OperationCanceledException){}
			catch (Exception)
			{
				InvokeExceptionOccurred();
			}
		}

		public bool Is5GHzAvailableForDevice()
		{
			if (DependencyService.Get<IWiFiManager>().Is5GHzAvailableForDevice())
				return true;

			return false;
		}

		void SetEnableFastDownload()
		{
			CancelCommand = new ClickCommand(ClosePopupHandler);
			ButtonCommand = new ClickCommand(Toggle5GHzHandler);
			HeaderLabel = L.T("Enable fast download?");
			Label = L.T("It is prohibited by law to use 5 GHz download when outdoors. Do you want to enable 5 GHz download for SiteWalk?");
			ButtonLabel = L.T("Turn on");
			CancelButtonLabel = L.T("Cancel");
			ShowCancelButton = true;
			ShowButton = true;

			IsBusy = false;
		}

		void SetRestartCamera()
		{
			// After a switch only an OK button is left, and it closes the popup.
			ButtonCommand = new ClickCommand(ClosePopupHandler);
			HeaderLabel = L.T("Restart the camera");
			Label = L.T("Please restart your camera to apply the settings.");
			ButtonLabel = L.T("OK");
			ShowCancelButton = false;
			ShowButton = true;
			IsBusy = false;
			IsBlockingBusy = false;
		}

		public void SetDisableFastDownload()
		{
			CancelCommand = new ClickCommand(ClosePopupHandler);
			ButtonCommand = new ClickCommand(Toggle5GHzHandler);
			HeaderLabel = L.T("Disable fast download?");
			Label = L.T("Fast download is currently enabled. Do you want to disable fast download?");
			ButtonLabel = L.T("Turn off");
			CancelButtonLabel = L.T("Cancel");
			ShowCancelButton = true;
			ShowButton = true;
			
			IsBusy = false;

		}

		void SetCameraNotFound()
		{
			ButtonCommand = new ClickCommand(ClosePopupHandler);
			HeaderLabel = L.T("Camera not found");
			Label = L.T("Please connect to the selected camera and try again.");
			ButtonLabel = L.T("OK");
			IsBusy = false;
			ShowCancelButton = false;
			ShowButton = true;
		}

		async void Toggle5GHzHandler()
		{
			try
			{
				SetBlockingBusy();

				// Reads the state again at click time instead of using the stored Is5GHzEnabled.
				if(!await VideoRecordingClient.Is5GHzEnabled())
				{
					Analytics.TrackEvent("SiteWalk", "5GHz Enabled", nameof(SiteWalkWlanFrequencySetupViewModel));
					await VideoRecordingClient.SetWlanFrequency5();
				}
				else
					await VideoRecordingClient.SetWlanFrequency24();

				SetRestartCamera();

			}
			catch (Exception e)
			{
				
				// Connectivity errors skip crash reporting but still raise ExceptionOccurred.
				if(!e.IsInternetConnectivityError())
					CrashReporting.ReportError(e);
				InvokeExceptionOccurred();
			}
		}

		void ClosePopupHandler()
		{
			SetupFinished?.Invoke(this, EventArgs.Empty);
		}

		void InvokeExceptionOccurred()
		{
			ExceptionOccurred?.Invoke(this, VideoRecordingClient.CameraConnectionException);
		}
	}
}
