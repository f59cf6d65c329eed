using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// A popup with a spinner and a text, shown while something runs. It cannot be closed by the
	/// user: the caller pops it (or calls Hide) when the work is done.
	/// </summary>
	public class LoadingPopup : PopupPage
	{
		public LoadingPopup(string text)
		{
			CloseWhenBackgroundIsClicked = false;
			BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
			Content = new Frame
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				CornerRadius = 8,
				Padding = new Thickness(24, 16),
				BackgroundColor = Color.White,
				Content = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 16,
					Children =
					{
						new ActivityIndicator { IsRunning = true, VerticalOptions = LayoutOptions.Center },
						new Label { Text = text, VerticalOptions = LayoutOptions.Center },
					},
				},
			};
		}

		protected override bool OnBackButtonPressed()
		{
			return true;
		}

		protected override bool OnBackgroundClicked()
		{
			return false;
		}

		/// <summary>
		/// Shows a loading popup with the text on top of the popups shown now.
		/// </summary>
		public static Task Show(string text)
		{
			return Device.InvokeOnMainThreadAsync(() => PopupNavigation.Instance.PushAsync(new LoadingPopup(text)));
		}

		/// <summary>
		/// Closes the loading popups that are shown (the other popups stay).
		/// </summary>
		public static Task Hide()
		{
			return Device.InvokeOnMainThreadAsync(async () =>
			{
				foreach (var popup in PopupNavigation.Instance.PopupStack.OfType<LoadingPopup>().ToList())
				{
					await PopupNavigation.Instance.RemovePageAsync(popup);
				}
			});
		}
	}
}
