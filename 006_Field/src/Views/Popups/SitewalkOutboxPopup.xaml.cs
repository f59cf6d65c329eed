/*
 * Shows a blocking popup around a view model built from a site-walk action, and relays the view
 * model's completion, send-in-background and cancel events to the popup's own subscribers. Device
 * autolock is turned off while the popup exists and turned back on when it is disposed.
 */
using System;
using Common.DependencyServices;
using Field.Caching.Synchronization;
using Field.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SitewalkOutboxPopup
	{
		private readonly SitewalkOutboxViewModel ViewModel;

		public event EventHandler SendingComplete;
		public event EventHandler SendInBackground;
		public event EventHandler<bool> UserCancelled;

		public SitewalkOutboxPopup(CaptureSiteWalkAction siteWalkAction)
		{
			InitializeComponent();

			ViewModel = new SitewalkOutboxViewModel(siteWalkAction);
			BindingContext = ViewModel;
			ViewModel.SendingComplete += ViewModel_SendingComplete;
			ViewModel.SendInBackground += ViewModel_SendInBackground;
			ViewModel.UserCancelled += ViewModel_UserCancelled;
			CloseWhenBackButtonIsClicked = false;
			AppUtils.DisableDeviceAutolock(true);
		}

		private void ViewModel_SendingComplete(object sender, EventArgs e)
		{
			SendingComplete?.Invoke(this, EventArgs.Empty);
		}

		private void ViewModel_SendInBackground(object sender, EventArgs e)
		{
			// Completing the connectivity wait with false releases any pending waiter before
			// subscribers react; TrySetResult does nothing if the wait already finished.
			ViewModel.ConnectivityCompletionSource?.TrySetResult(false);
			SendInBackground?.Invoke(this, e);
		}

		private void ViewModel_UserCancelled(object sender, bool hasfailed)
		{
			ViewModel.ConnectivityCompletionSource?.TrySetResult(false);
			UserCancelled?.Invoke(this, hasfailed);
		}

		protected override void DisposePage()
		{
			// Removing these handlers stops the view model from holding references to this page
			// after disposal.
			ViewModel.SendingComplete -= ViewModel_SendingComplete;
			ViewModel.SendInBackground -= ViewModel_SendInBackground;
			ViewModel.UserCancelled -= ViewModel_UserCancelled;

			Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
			{
				AppUtils.DisableDeviceAutolock(false);
			});
			base.DisposePage();
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the press as handled, so the popup stays open.
			return true;
		}
	}
}
