using System;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// A framed button for popup footers: the title in a grid (GridContainer, which callers may give
	/// more columns), outlined for a cancel button, filled otherwise. Tapping raises ButtonClicked.
	/// </summary>
	public class PopupFrameButton : Frame
	{
		public event EventHandler ButtonClicked;

		public Grid GridContainer { get; }

		public PopupFrameButton(string title, bool isCancel)
		{
			var color = Color.FromHex("#0A7BC2");
			CornerRadius = 6;
			HasShadow = false;
			Padding = new Thickness(16, 10);
			Margin = new Thickness(5, 0);
			BorderColor = color;
			BackgroundColor = isCancel ? Color.White : color;

			GridContainer = new Grid();
			GridContainer.Children.Add(new Label
			{
				Text = title,
				TextColor = isCancel ? color : Color.White,
				FontAttributes = isCancel ? FontAttributes.None : FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
			});
			Content = GridContainer;

			var tap = new TapGestureRecognizer();
			tap.Tapped += (s, e) => ButtonClicked?.Invoke(this, EventArgs.Empty);
			GestureRecognizers.Add(tap);
		}
	}
}
