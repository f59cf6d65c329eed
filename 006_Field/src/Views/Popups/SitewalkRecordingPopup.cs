/*
 * Hosts a site walk recording view model for a selected 360 camera and forwards its finished,
 * cancelled, exception and delete-videos events to callers with the popup as sender.
 * RecordingFinished carries the SharedOscClient that the view model supplies. The popup also
 * listens to the application's StateChanged event: sending the app to the background while
 * shooting raises a notification and hands control to the view model's sleep handler. Auto-lock
 * stays off from construction until DisposePage, which removes every subscription the constructor
 * made.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Common.Controls;
using Common.Utilities;
using Common.Controls.Buttons;
using Common;
using Common.Models;
using Common.Services;
using Common.Controls.OSC;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Common.Translations;
using Field.ViewModels.Popups;
using Field.Utilities;
using Common.Extensions;
using Common.DependencyServices;
using Common.ViewModels;
using Common.Views;

namespace Field.Views.Popups
{
    public class SitewalkRecordingPopup : SiteWalkPopupBase
    {
        public event EventHandler<SharedOscClient> RecordingFinished;
        public event EventHandler RecordingCancelled;
        public event EventHandler<Exception> ExceptionOccurred;
        public event EventHandler DeleteCameraVideos;

        SitewalkRecordingViewModel ViewModel => BindableViewModel as SitewalkRecordingViewModel;

        public SitewalkRecordingPopup(Camera360 selectedCamera) : base(new SitewalkRecordingViewModel(selectedCamera))
        {
            ViewModel.ExceptionOccurred += ViewModel_ExceptionOccurred;
            ViewModel.RecordingFinished += ViewModel_RecordingFinished;
            ViewModel.RecordingCancelled += ViewModel_RecordingCancelled;
            ViewModel.DeleteCameraVideos += ViewModel_DeleteCameraVideos;
            ((ExtendedApplication)Xamarin.Forms.Application.Current).StateChanged += OnAppStateChanged;
            AppUtils.DisableDeviceAutolock(true);
        }

        void ViewModel_RecordingFinished(object sender, SharedOscClient e)
        {
            RecordingFinished?.Invoke(this, e);
        }

        void ViewModel_RecordingCancelled(object sender, EventArgs e)
        {
            RecordingCancelled?.Invoke(this, e);
        }

        void ViewModel_ExceptionOccurred(object sender, Exception e)
        {
            ExceptionOccurred?.Invoke(this, e);
        }

        void ViewModel_DeleteCameraVideos(object sender, EventArgs e)
        {
            DeleteCameraVideos?.Invoke(this, e);
        }

        /// <summary>
        /// Acts only when an active shoot coincides with a move to the background; any other
        /// transition, or backgrounding while not shooting, does nothing.
        /// </summary>
        private void OnAppStateChanged(object sender, AppState currentState)
        {
            if (ViewModel.IsShooting && currentState == AppState.Background)
            {
                FieldPushNotifications.SendSiteWalkRecordingStoppedNotification();
                ViewModel.AppIsOnSleepHandler();
            }
        }

        /// <summary>
        /// Returning true swallows the hardware back press so the popup does not close directly;
        /// the view model's cancel command, if set, decides what happens instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ViewModel.CancelCommand?.Execute(this);
            return true;
        }

        protected override void DisposePage()
        {
            ViewModel.ExceptionOccurred -= ViewModel_ExceptionOccurred;
            ViewModel.RecordingFinished -= ViewModel_RecordingFinished;
            ViewModel.RecordingCancelled -= ViewModel_RecordingCancelled;
            ViewModel.DeleteCameraVideos -= ViewModel_DeleteCameraVideos;
            ((ExtendedApplication)Xamarin.Forms.Application.Current).StateChanged -= OnAppStateChanged;
            MainThread.BeginInvokeOnMainThread(() => AppUtils.DisableDeviceAutolock(false));
            base.DisposePage();
        }
    }
}
