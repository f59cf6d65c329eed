/*
 * Runs a popup that connects to a selected 360 camera, checks whether it can record, lets the user
 * start and end a video recording, and reports the result to listeners through events. The
 * constructor shows the connecting state, builds a one-second timer and starts the connection on a
 * background task; the connection result picks one Set* method, which rewrites the popup's labels,
 * buttons and commands. Start goes through StartRecordingHandler to SetCaptureStarted, which
 * starts the timer; each tick updates the elapsed/remaining label, finishes automatically at a
 * limit, and on ticks at whole multiples of five seconds polls the camera. The flags
 * HasUserCancelled, HasUserFinished and IsTimeLimitHandled are shared by the handlers and the
 * timer callback so that late work stops once the recording has ended.
 */
using System;
using System.Threading.Tasks;
using Common.Models;
using Common.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace Field.ViewModels.Popups
{
    public class SitewalkRecordingViewModel : SiteWalkPopupViewModelBase
    {
        /// <summary>
        /// Passed to the camera client and to every battery check on the capture state.
        /// </summary>
        private readonly Camera360 SelectedCamera;
        /// <summary>
        /// Assigned before Init runs, so later handlers and InvokeExceptionOccurred can reach the
        /// client even when initialisation fails.
        /// </summary>
        private SharedOscClient VideoRecordingClient;
        /// <summary>
        /// Raised by FinishRecordingHandler with the camera client, after the minimum-duration
        /// check passes.
        /// </summary>
        public event EventHandler<SharedOscClient> RecordingFinished;
        /// <summary>
        /// Raised by ClosePopupHandler and at the end of CancelRecording, including after errors
        /// that CancelRecording has already reported.
        /// </summary>
        public event EventHandler RecordingCancelled;
        /// <summary>
        /// Carries the client's CameraConnectionException, not the exception caught by the caller.
        /// </summary>
        public event EventHandler<Exception> ExceptionOccurred;
        /// <summary>
        /// Raised by the "Free up storage" button that SetMemoryTooLow binds.
        /// </summary>
        public event EventHandler DeleteCameraVideos;

        /// <summary>
        /// Set on close or cancel; suppresses error reports from connection, start and timer work
        /// that is still in flight.
        /// </summary>
        private bool HasUserCancelled;
        /// <summary>
        /// Set once a finish passes the minimum-duration check, so later timer ticks return without
        /// doing anything.
        /// </summary>
        private bool HasUserFinished;
        /// <summary>
        /// Result of Init; gates re-enabling the camera display on close and the stop and
        /// power-mode calls in CancelRecording.
        /// </summary>
        private bool IsClientInitialized;
        /// <summary>
        /// Set when the elapsed time reaches a limit, so the timer triggers the automatic finish
        /// only once.
        /// </summary>
        private bool IsTimeLimitHandled;
        /// <summary>
        /// Set right after the timer starts; each tick subtracts it from the tick's signal time.
        /// </summary>
        private DateTime RecordingStartTime;
        /// <summary>
        /// True from SetCaptureStarted until finish, close, cancel or the sleep handler clears it.
        /// </summary>
        public bool IsShooting { get; private set; }
        private readonly Timer RecordingTimer;
        /// <summary>
        /// Elapsed seconds, rewritten on every tick and compared with the minimum when finishing.
        /// </summary>
        private double RecordingDuration;

        // The remaining video seconds reported by the camera.
        private int RemainingVideoSeconds;

        // The remaining video seconds used for the UI to prevent negative values in case of unreliable reports from the camera.
        private int DisplayRemainingTime;

        private readonly int RecordingDurationMinimum;
        private readonly int RecordingDurationLimit;

        /// <summary>
        /// Returns before the connection completes, because ConnectToRicohCamera runs on the thread
        /// pool and handles its own exceptions.
        /// </summary>
        public SitewalkRecordingViewModel(Camera360 selectedCamera)
        {
            SelectedCamera = selectedCamera;
            SetConnectingToCamera();

            // Fires every 1000 ms until stopped, but only once SetCaptureStarted starts it.
            RecordingTimer = new Timer(1000);
            RecordingTimer.Elapsed += RecordingTimer_Elapsed;
            RecordingTimer.AutoReset = true;

            // Both bounds come from localized text with defaults 15 and 300 seconds; int.Parse
            // throws FormatException when the text is not an integer.
            RecordingDurationMinimum =
                int.Parse(L.T("calbedex_app_sitewalk_recording_duration_minimum", "15"));

            RecordingDurationLimit = int.Parse(L.T("calbedex_app_sitewalk_recording_duration_limit", "300"));

            // Bound now so the user can close the popup while the connection is still being set
            // up.
            CancelCommand = new ClickCommand(ClosePopupHandler);
            Task.Run(ConnectToRicohCamera);
        }

        /// <summary>
        /// Checks run in a fixed order, so blocking conditions win over warnings: already shooting,
        /// battery too low, storage too low, battery low, storage low, then ready. With the
        /// defaults, 10 remaining seconds gives SetMemoryTooLow even if the battery is only low;
        /// 200 seconds with a good battery gives SetMemoryLow; 1000 seconds gives SetReadyToRecord.
        /// </summary>
        public async Task ConnectToRicohCamera()
        {
            SharedOscClient targetCameraClient = new SharedOscClient(SelectedCamera);
            try
            {
                VideoRecordingClient = targetCameraClient;

                IsClientInitialized = await targetCameraClient.Init(CaptureType.Video);

                if (!IsClientInitialized)
                {
                    InvokeExceptionOccurred();
                    return;
                }

                CaptureStateJson captureState = await targetCameraClient.GetState();
                RemainingVideoSeconds = await targetCameraClient.GetRemainingVideoSeconds();

                // Caps the display at the limit: a report of 1000 seconds shows 300, while 120
                // stays 120.
                DisplayRemainingTime = (RemainingVideoSeconds > RecordingDurationLimit) ? RecordingDurationLimit : RemainingVideoSeconds;

                // Cleared before the checks because several of the states chosen below do not
                // reset IsBusy themselves.
                IsBusy = false;

                if (captureState.IsShooting())
                {
                    SetAlreadyRecording();
                    return;
                }

                if (captureState.IsBatteryLevelTooLowToStart(SelectedCamera))
                {
                    SetBatteryTooLow();
                    return;
                }

                if (RemainingVideoSeconds <= RecordingDurationMinimum)
                {
                    SetMemoryTooLow();
                    return;
                }

                if (captureState.IsBatteryLevelLow(SelectedCamera))
                {
                    SetBatteryLow();
                    return;
                }

                if (RemainingVideoSeconds <= RecordingDurationLimit)
                {
                    SetMemoryLow();
                    return;
                }

                SetReadyToRecord();
            }
            catch (ArgumentException)
            {
                // An ArgumentException from Init or the state queries is shown as camera not found
                // instead of being raised as an error.
                SetCameraNotFound();
            }
            catch (OperationCanceledException)
            {
                // Once the user has closed the popup, a cancellation of the connection still in
                // flight is not reported.
                if (HasUserCancelled) return;
                InvokeExceptionOccurred();
            }
            catch (Exception)
            {
                if (HasUserCancelled) return;
                InvokeExceptionOccurred();
            }
        }

        /// <summary>
        /// Only the cancel button remains, labelled OK, and it closes the popup.
        /// </summary>
        private void SetAlreadyRecording()
        {
            CancelCommand = new ClickCommand(ClosePopupHandler);
            Label = L.T("The camera is already recording. Please stop the current recording and try again.");
            CancelButtonLabel = L.T("OK");
            ErrorIconTintColor = Color.Red;
            ShowErrorIcon = true;
            ShowCancelButton = true;
            ShowButton = false;
        }

        /// <summary>
        /// Uses the main button rather than the cancel button, with no error icon.
        /// </summary>
        private void SetCameraNotFound()
        {
            ButtonCommand = new ClickCommand(ClosePopupHandler);
            HeaderLabel = L.T("Camera not found");
            Label = L.T("Please connect to the selected camera and try again.");
            ButtonLabel = L.T("OK");

            IsBusy = false;

            ShowErrorIcon = false;
            ShowCancelButton = false;
            ShowButton = true;
        }

        /// <summary>
        /// Reached before recording and from the timer when the battery drops mid-recording; either
        /// way OK closes the popup through ClosePopupHandler, which raises RecordingCancelled.
        /// </summary>
        private void SetBatteryTooLow()
        {
            ButtonCommand = new ClickCommand(ClosePopupHandler);
            HeaderLabel = null;
            Label = L.T("The battery level of the camera is too low for recording.");
            ButtonLabel = L.T("OK");
            ErrorIconTintColor = Color.Red;
            ShowErrorIcon = true;
            ShowCancelButton = false;
            ShowButton = true;
        }

        /// <summary>
        /// Shown by the timer when the camera reports that it is no longer shooting although the
        /// user neither finished nor cancelled.
        /// </summary>
        private void SetRecordingStopped()
        {
            CancelCommand = new ClickCommand(ClosePopupHandler);
            HeaderLabel = null;
            Label = L.T("The recording stopped unexpectedly.");
            CancelButtonLabel = L.T("OK");
            ErrorIconTintColor = Color.Red;
            ShowErrorIcon = true;
            ShowCancelButton = true;
            ShowButton = false;

            IsBusy = false;
        }

        /// <summary>
        /// A warning only: the user may still start.
        /// </summary>
        private void SetBatteryLow()
        {
            CancelCommand = new ClickCommand(ClosePopupHandler);
            ButtonCommand = new ClickCommand(StartRecordingHandler);
            Label = L.T("The battery level of the camera is low. It might run out during recording.");
            ButtonLabel = L.T("Start (singular)");
            ErrorIconTintColor = Color.Orange;
            ShowErrorIcon = true;
            ShowCancelButton = true;
            ShowButton = true;
        }

        /// <summary>
        /// Offers Start like SetReadyToRecord, with the camera network name and password as the
        /// body text.
        /// </summary>
        private void SetWiFiReady(string ssid, string password)
        {
            CancelCommand = new ClickCommand(ClosePopupHandler);
            ButtonCommand = new ClickCommand(StartRecordingHandler);
            HeaderLabel = L.T("Connect to the camera Wi-Fi");
            Label = L.T("WiFi name: " + ssid + " \nWiFi password: " + password);
            ButtonLabel = L.T("Start (singular)");

            IsBusy = false;

            ShowCancelButton = true;
            ShowButton = true;
        }

        private void SetReadyToRecord()
        {
            CancelCommand = new ClickCommand(ClosePopupHandler);
            ButtonCommand = new ClickCommand(StartRecordingHandler);
            HeaderLabel = L.T("Connected");
            Label = L.T("Ready to record?");
            ButtonLabel = L.T("Start (singular)");

            IsBusy = false;

            ShowCancelButton = true;
            ShowButton = true;
        }

        /// <summary>
        /// Rebinds cancel to the delete confirmation and the main button to finish. With
        /// DisplayRemainingTime 300 the first label reads "00:00/05:00".
        /// </summary>
        private void SetCaptureStarted()
        {
            CancelCommand = new ClickCommand(CancelRecordingHandler);
            ButtonCommand = new ClickCommand(FinishRecordingHandler);
            HeaderLabel = L.T("Recording (verb)");
            Label = "00:00" + "/" + TimeSpan.FromSeconds(DisplayRemainingTime).ToString(@"mm\:ss");
            ButtonLabel = L.T("Finish");

            IsBusy = true;

            ShowButton = true;
            ShowCancelButton = true;
            IsShooting = true;

            IsBlockingBusy = false;

            RecordingTimer.Start();
            RecordingStartTime = DateTime.Now;
        }

        /// <summary>
        /// Like SetBatteryLow, a warning that still allows Start, with the capped remaining time in
        /// the text.
        /// </summary>
        private void SetMemoryLow()
        {
            CancelCommand = new ClickCommand(ClosePopupHandler);
            ButtonCommand = new ClickCommand(StartRecordingHandler);
            Label = string.Format(L.T("The camera storage is low. Remaining recording time is {0}."),
                DateUtilities.FormatTimeFromSeconds(DisplayRemainingTime));
            ButtonLabel = L.T("Start (singular)");
            ErrorIconTintColor = Color.Orange;

            IsBusy = false;

            ShowErrorIcon = true;
            ShowCancelButton = true;
            ShowButton = true;
        }

        /// <summary>
        /// The cancel slot is repurposed to raise DeleteCameraVideos, while the main OK button
        /// closes the popup.
        /// </summary>
        private void SetMemoryTooLow()
        {
            CancelCommand = new ClickCommand(CameraStorageHandler);
            ButtonCommand = new ClickCommand(ClosePopupHandler);
            Label = L.T("The remaining recording time is too low to record a SiteWalk.");
            ButtonLabel = L.T("OK");
            CancelButtonLabel = L.T("Free up storage");
            ErrorIconTintColor = Color.Red;

            IsBusy = false;

            ShowErrorIcon = true;
            ShowCancelButton = true;
            ShowButton = true;
        }

        /// <summary>
        /// Hides both buttons, so the popup stays without controls until a RecordingFinished
        /// listener acts.
        /// </summary>
        private void SetRecordingFinished()
        {
            HeaderLabel = null;
            Label = L.T("Finishing recording...");
            ShowCancelButton = false;
            ShowButton = false;
            IsBusy = true;

            ShowErrorIcon = false;
            IsBlockingBusy = false;
        }

        /// <summary>
        /// As async void, every failure must be handled here; recording options are applied before
        /// capture starts, and the blocking busy state lasts until SetCaptureStarted clears it.
        /// </summary>
        private async void StartRecordingHandler()
        {
            try
            {
                SetBlockingBusy();
                await VideoRecordingClient.SetOptionsForRecording();
                await VideoRecordingClient.StartCapture();
                SetCaptureStarted();
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken.IsCancellationRequested) return;
                InvokeExceptionOccurred();
            }
            catch (Exception e)
            {
                if (HasUserCancelled) return;
                CrashReporting.ReportError(e);
                InvokeExceptionOccurred();
            }
        }

        /// <summary>
        /// Shared by the Finish button and the timer's automatic finish. A finish at 10 s shows the
        /// alert and returns while recording and the timer continue; with the defaults, an
        /// automatic finish passes because starting requires more than 15 remaining seconds.
        /// </summary>
        private async void FinishRecordingHandler()
        {
            if (RecordingDuration < RecordingDurationMinimum)
            {
                await Application.Current.MainPage.DisplayAlert(
                    L.T("The video is too short"),
                    L.T(
                        "The video must be longer than 15 seconds."),
                    L.T("OK"));
                return;
            }

            // Flags are set before the event is raised so pending timer ticks already return
            // early.
            HasUserFinished = true;
            IsShooting = false;

            try
            {
                RecordingFinished?.Invoke(this, VideoRecordingClient);
                SetRecordingFinished();
            }
            catch (Exception e)
            {
                CrashReporting.ReportError(e);
                InvokeExceptionOccurred();
            }
        }

        /// <summary>
        /// HasUserCancelled is set first so a connection still in flight stays silent when it
        /// fails; the camera display is restored only for an initialised client.
        /// </summary>
        private void ClosePopupHandler()
        {
            HasUserCancelled = true;
            IsShooting = false;
            if (IsClientInitialized) VideoRecordingClient.EnableCameraDisplay();
            RecordingCancelled?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only a confirmed delete cancels; choosing "Continue recording" leaves capture and timer
        /// running.
        /// </summary>
        private async void CancelRecordingHandler()
        {
            bool deleteRecording = await Application.Current.MainPage.DisplayAlert(
                L.T("Are you sure you want to delete the recording?"),
                null,
                L.T("Delete recording"),
                L.T("Continue recording"));

            if (deleteRecording) CancelRecording();
        }

        /// <summary>
        /// Stops capture only when the camera reports it is shooting, then restores power-off
        /// modes; connectivity errors raise ExceptionOccurred without going to crash reporting.
        /// </summary>
        private async void CancelRecording()
        {
            HasUserCancelled = true;
            IsShooting = false;

            try
            {
                SetBlockingBusy();
                CaptureStateJson captureState = await VideoRecordingClient.GetState();

                if (IsClientInitialized)
                {
                    if (captureState.IsShooting())
                    {
                        await VideoRecordingClient.StopCapture();
                    }

                    await VideoRecordingClient.EnablePowerOffModes();
                }
            }
            catch (OperationCanceledException e)
            {
                if (e.CancellationToken.IsCancellationRequested) return;
                InvokeExceptionOccurred();
            }
            catch (Exception e)
            {
                if (!CalbedexUtil.IsInternetConnectivityError(e))
                {
                    CrashReporting.ReportError(e);
                }

                InvokeExceptionOccurred();
            }

            // Reached after success and after the general error branch, but not after the early
            // return for a requested cancellation.
            RecordingCancelled?.Invoke(this, EventArgs.Empty);
        }

        /*
         * Checks recording status every 5 seconds, otherwise updates the record time.
         */

        private async void RecordingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The timer keeps firing until stopped, so this guard keeps late ticks away from
                // the label and the camera after any ending.
                if (IsTimeLimitHandled || HasUserCancelled || HasUserFinished) return;

                // Example: start at 10:00:00 and a tick signalled at 10:00:07.2 give 7.2 seconds
                // and the label "00:07/05:00".
                RecordingDuration = (e.SignalTime - RecordingStartTime).TotalSeconds;
                Label = TimeSpan.FromSeconds(RecordingDuration).ToString(@"mm\:ss") + "/" +
                        TimeSpan.FromSeconds(DisplayRemainingTime).ToString(@"mm\:ss");

                if (!IsTimeLimitHandled)
                {
                    // With 200 remaining seconds and limit 300, the automatic finish happens at
                    // 200 seconds.
                    if (RecordingDuration >= RecordingDurationLimit ||
                        RecordingDuration >= RemainingVideoSeconds)
                    {
                        IsTimeLimitHandled = true;
                        FinishRecordingHandler();
                        return;
                    }
                }

                // DateTime.Second provides values from 0 to 59, not in ascending order.
                if ((int)RecordingDuration % 5 == 0)
                {
                    // The cast truncates, so 10.3 and 10.9 both qualify; with one-second ticks
                    // this polls the camera about once every five ticks.
                    CaptureStateJson srcVideoStateJson = await VideoRecordingClient.GetState();

                    // A missing state is treated as a lost connection: report it and give the
                    // camera back its power-off modes.
                    if (srcVideoStateJson == null)
                    {
                        InvokeExceptionOccurred();
                        await VideoRecordingClient.EnablePowerOffModes();
                        return;
                    }

                    if (!srcVideoStateJson.IsShooting())
                    {
                        // A user cancel stops capture itself in CancelRecording, so the camera
                        // stopping is not shown as unexpected then.
                        if (HasUserCancelled) return;
                        SetRecordingStopped();
                        RecordingTimer?.Stop();
                        await VideoRecordingClient.EnablePowerOffModes();
                        return;
                    }

                    if (srcVideoStateJson.IsBatteryLevelTooLow(SelectedCamera))
                    {
                        // The timer is stopped first so no further poll runs while capture is
                        // being stopped.
                        RecordingTimer?.Stop();
                        await VideoRecordingClient.StopCapture();
                        await VideoRecordingClient.EnablePowerOffModes();
                        SetBatteryTooLow();
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                if (ex.CancellationToken.IsCancellationRequested) return;
                InvokeExceptionOccurred();
            }
            catch (Exception ex)
            {
                if (!CalbedexUtil.IsInternetConnectivityError(ex))
                {
                    CrashReporting.ReportError(ex);
                }
                InvokeExceptionOccurred();
            }
        }

        public async Task AppIsOnSleepHandler()
        {
            try
            {
                // BeginInvokeOnMainThread queues the stop work and returns without waiting, so the
                // alert below can appear before it runs.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    VideoRecordingClient.StopCapture();
                    RecordingTimer?.Stop();
                    IsShooting = false;
                    return;
                });

                await Application.Current.MainPage.DisplayAlert(L.T("Recording interrupted"),
                    L.T(
                        "Please ensure that your device is unlocked and that the app is not minimized during recording."),
                    L.T("OK"));
                CrashReporting.ReportError("SiteWalk recording interrupted because the user locked the screen.");
            }
            catch (Exception)
            {
                InvokeExceptionOccurred();
            }

            // Runs after the alert or after a reported error, so listeners always receive
            // RecordingCancelled here.
            CancelRecording();
        }

        private void InvokeExceptionOccurred()
        {
            ExceptionOccurred?.Invoke(this, VideoRecordingClient.CameraConnectionException);
        }

        private void CameraStorageHandler()
        {
            DeleteCameraVideos?.Invoke(this, EventArgs.Empty);
        }

        protected override void DisposeViewModel()
        {
            base.DisposeViewModel();
            // Detached before disposal so no later tick calls into this disposed view model.
            RecordingTimer.Elapsed -= RecordingTimer_Elapsed;
            RecordingTimer.Dispose();
        }
    }
}
