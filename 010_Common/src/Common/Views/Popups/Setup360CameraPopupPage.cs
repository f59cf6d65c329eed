/*
 * Shows three localized setup steps as a numbered list in a CalbedexPopup with one OK button that
 * removes the popup. Tapping outside the card closes it as well.
 */
using System.Collections.Generic;
using Common.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// Steps for connecting a 360 camera to the device.
	/// </summary>
	public class Setup360CameraPopupPage : CalbedexPopup
	{
		public Setup360CameraPopupPage()
		{
			CloseWhenBackgroundIsClicked = true;
			TitleText = L.T("Setup 360 camera");

			var steps = new[]
			{
				L.T("Turn on the camera and its Wi-Fi."),
				L.T("Open the Wi-Fi settings of this device and connect to the camera's network."),
				L.T("Come back to the app and take the photo."),
			};
			var list = new StackLayout { Spacing = 8 };
			for (var i = 0; i < steps.Length; i++)
			{
				// Numbering starts at 1, so the first step reads "1. " followed by its text.
				list.Children.Add(new Label { Text = $"{i + 1}. {steps[i]}" });
			}
			MainContent = list;

			Buttons = new List<PopupButton>
			{
				new PopupButton
				{
					Title = L.T("OK"),
					IsPrimary = true,
					ClickedCommand = new Command(async () => await PopupNavigation.Instance.RemovePageAsync(this)),
				},
			};
		}
	}
}
