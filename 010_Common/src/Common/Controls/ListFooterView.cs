/*
 * Shows a footer that is either a running spinner while IsBusy is true or a text line with a
 * detail line under it. All three bindable properties run Update. Update hides the spinner when
 * not busy, hides both labels while busy, and hides any label whose text is empty.
 */
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The footer of a list: a line of text and a detail under it, or a spinner while busy.
	/// </summary>
	public class ListFooterView : ContentView
	{
		public static readonly BindableProperty FooterTextProperty =
			BindableProperty.Create(nameof(FooterText), typeof(string), typeof(ListFooterView), null, propertyChanged: (b, o, n) => ((ListFooterView)b).Update());

		public static readonly BindableProperty FooterDetailTextProperty =
			BindableProperty.Create(nameof(FooterDetailText), typeof(string), typeof(ListFooterView), null, propertyChanged: (b, o, n) => ((ListFooterView)b).Update());

		public static readonly BindableProperty IsBusyProperty =
			BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ListFooterView), false, propertyChanged: (b, o, n) => ((ListFooterView)b).Update());

		readonly Label TextLabel;
		readonly Label DetailLabel;
		readonly ActivityIndicator Spinner;

		public string FooterText { get { return (string)GetValue(FooterTextProperty); } set { SetValue(FooterTextProperty, value); } }
		public string FooterDetailText { get { return (string)GetValue(FooterDetailTextProperty); } set { SetValue(FooterDetailTextProperty, value); } }
		public bool IsBusy { get { return (bool)GetValue(IsBusyProperty); } set { SetValue(IsBusyProperty, value); } }

		public ListFooterView()
		{
			TextLabel = new Label { FontSize = 13, TextColor = CalbedexColors.Gray, HorizontalTextAlignment = TextAlignment.Center };
			DetailLabel = new Label { FontSize = 12, TextColor = CalbedexColors.GrayLight, HorizontalTextAlignment = TextAlignment.Center };
			Spinner = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center };
			Content = new StackLayout { Spacing = 2, Children = { Spinner, TextLabel, DetailLabel } };
			Update();
		}

		void Update()
		{
			// Returns until the constructor has created the child views.
			if (TextLabel == null)
				return;
			// The chained assignment gives IsRunning and IsVisible the same value, so the spinner
			// only spins while it is shown.
			Spinner.IsVisible = Spinner.IsRunning = IsBusy;
			TextLabel.Text = FooterText;
			TextLabel.IsVisible = !IsBusy && !string.IsNullOrEmpty(FooterText);
			DetailLabel.Text = FooterDetailText;
			DetailLabel.IsVisible = !IsBusy && !string.IsNullOrEmpty(FooterDetailText);
		}
	}
}
