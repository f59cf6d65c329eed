/*
 * Builds a form of three fields bound to the view model's Email, Subject and Message, with the
 * Send button enabled through CanSend. Send marks the view model busy and awaits its Send with the
 * support product. On failure it shows an alert and leaves the popup open for another try. Only on
 * success is the popup removed and Sent raised. Cancel and the back button share one path: remove
 * the popup, then raise Cancelled.
 */
using System;
using System.Collections.Generic;
using Common.Utilities;
using Common.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// Asks a user who rated the app low what went wrong and sends it to support. Sent is raised
	/// after the mail went out, Cancelled when the user gave up; the popup closes itself in both cases.
	/// </summary>
	public class AppReviewSupportMailPopupPage : CalbedexPopup
	{
		public event EventHandler Sent;

		public event EventHandler Cancelled;

		readonly AppReviewSupportMailViewModelBase _viewModel;
		/// <summary>
		/// True while a send is awaited; SendClicked checks it so that one tap sends at most one
		/// mail.
		/// </summary>
		bool _sending;

		public AppReviewSupportMailPopupPage(AppReviewSupportMailViewModelBase viewModel)
		{
			_viewModel = viewModel;
			BindingContext = viewModel;
			// Tapping outside is turned off because CancelClicked is the only place that raises
			// Cancelled.
			CloseWhenBackgroundIsClicked = false;
			TitleText = L.T("Tell us what we can do better");

			var email = new Entry { Placeholder = L.T("Your e-mail"), Keyboard = Keyboard.Email };
			email.SetBinding(Entry.TextProperty, nameof(AppReviewSupportMailViewModelBase.Email));
			var subject = new Entry { Placeholder = L.T("Subject") };
			subject.SetBinding(Entry.TextProperty, nameof(AppReviewSupportMailViewModelBase.Subject));
			var message = new Editor { Placeholder = L.T("Message"), HeightRequest = 120, AutoSize = EditorAutoSizeOption.TextChanges };
			message.SetBinding(Editor.TextProperty, nameof(AppReviewSupportMailViewModelBase.Message));
			MainContent = new StackLayout { Spacing = 8, Children = { email, subject, message } };

			var send = new PopupButton { Title = L.T("Send"), IsPrimary = true, ClickedCommand = new Command(SendClicked) };
			send.SetBinding(IsEnabledProperty, nameof(AppReviewSupportMailViewModelBase.CanSend));
			Buttons = new List<PopupButton>
			{
				new PopupButton { Title = L.T("Cancel"), ClickedCommand = new Command(CancelClicked) },
				send,
			};
		}

		async void SendClicked()
		{
			// A tap during an awaited send, or when CanSend is false, does nothing.
			if (_sending || !_viewModel.CanSend)
			{
				return;
			}
			_sending = true;
			_viewModel.IsBusy = true;
			var sent = await _viewModel.Send(SupportUtilities.GetSupportProduct());
			// Busy is cleared before the result is looked at, so after a failed send the form can
			// be used again for a retry.
			_viewModel.IsBusy = false;
			_sending = false;
			if (!sent)
			{
				await DisplayAlert(L.T("An error occurred"), L.T("The message could not be sent. Please try again."), L.T("OK"));
				return;
			}
			// The popup is removed before Sent is raised, so handlers run with it already closed.
			await PopupNavigation.Instance.RemovePageAsync(this);
			Sent?.Invoke(this, EventArgs.Empty);
		}

		async void CancelClicked()
		{
			await PopupNavigation.Instance.RemovePageAsync(this);
			Cancelled?.Invoke(this, EventArgs.Empty);
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true stops the platform's own back handling, since CancelClicked closes
			// the popup itself.
			CancelClicked();
			return true;
		}
	}
}
