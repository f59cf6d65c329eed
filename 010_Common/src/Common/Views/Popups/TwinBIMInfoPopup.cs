using System;
using System.Collections.Generic;
using Common.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// Tells what TwinBIM (the model shown in augmented reality) needs before it opens, with
	/// Continue and Cancel.
	/// </summary>
	public class TwinBIMInfoPopup : CalbedexPopup
	{
		readonly Action _onContinue;
		readonly Action _onCancel;

		TwinBIMInfoPopup(Action onContinue, Action onCancel)
		{
			_onContinue = onContinue;
			_onCancel = onCancel;
			CloseWhenBackgroundIsClicked = false;
			TitleText = L.T("TwinBIM");
			MainContent = new Label
			{
				Text = L.T("Point the camera at the floor and move the device slowly until the model is placed. Keep the area in front of you clear while you walk."),
				HorizontalTextAlignment = TextAlignment.Center,
			};
			Buttons = new List<PopupButton>
			{
				new PopupButton { Title = L.T("Cancel"), ClickedCommand = new Command(() => Close(_onCancel)) },
				new PopupButton { Title = L.T("Continue"), IsPrimary = true, ClickedCommand = new Command(() => Close(_onContinue)) },
			};
		}

		async void Close(Action then)
		{
			await PopupNavigation.Instance.RemovePageAsync(this);
			then?.Invoke();
		}

		protected override bool OnBackButtonPressed()
		{
			Close(_onCancel);
			return true;
		}

		/// <summary>
		/// Shows the popup; <paramref name="onContinue"/> or <paramref name="onCancel"/> runs after it
		/// closed.
		/// </summary>
		public static void Show(Action onContinue, Action onCancel)
		{
			Device.BeginInvokeOnMainThread(() => PopupNavigation.Instance.PushAsync(new TwinBIMInfoPopup(onContinue, onCancel)));
		}
	}
}
