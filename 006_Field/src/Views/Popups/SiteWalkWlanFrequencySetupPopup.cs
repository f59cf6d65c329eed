/*
 * Wraps a WLAN frequency setup view model for a selected 360 camera in a site walk popup. The
 * popup re-raises the view model's ExceptionOccurred and SetupFinished events with itself as
 * sender, so callers only deal with the page. Device auto-lock is disabled from construction until
 * DisposePage, which also detaches both view model handlers.
 */
using Common.Controls;
using Common.DependencyServices;
using Common.Models;
using Common.Translations;
using Common.Utilities;
using Field.ViewModels;
using Field.ViewModels.Popups;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Field.Views.Popups
{
    public class SiteWalkWlanFrequencySetupPopup : SiteWalkPopupBase
    {
        public event EventHandler<Exception> ExceptionOccurred;
        public event EventHandler SetupFinished;

        /// <summary>
        /// Casts the view model handed to the base constructor; this is null if BindableViewModel
        /// holds another type.
        /// </summary>
        Field.ViewModels.SiteWalkWlanFrequencySetupViewModel ViewModel => BindableViewModel as Field.ViewModels.SiteWalkWlanFrequencySetupViewModel;

        public SiteWalkWlanFrequencySetupPopup(Camera360 selectedCamera)
            : base(new Field.ViewModels.SiteWalkWlanFrequencySetupViewModel(selectedCamera))
        {
            ViewModel.ExceptionOccurred += ViewModel_ExceptionOccurred;
            ViewModel.SetupFinished += ViewModel_SetupFinished;
            AppUtils.DisableDeviceAutolock(true);
        }

        void ViewModel_ExceptionOccurred(object sender, Exception e)
        {
            ExceptionOccurred?.Invoke(this, e);
        }

        void ViewModel_SetupFinished(object sender, EventArgs e)
        {
            SetupFinished?.Invoke(this, e);
        }

        protected override void DisposePage()
        {
            // The handlers are detached before base disposal so that late view model events no
            // longer reach this page's listeners.
            ViewModel.ExceptionOccurred -= ViewModel_ExceptionOccurred;
            ViewModel.SetupFinished -= ViewModel_SetupFinished;
            MainThread.BeginInvokeOnMainThread(() => AppUtils.DisableDeviceAutolock(false));
            base.DisposePage();
        }
    }
}
