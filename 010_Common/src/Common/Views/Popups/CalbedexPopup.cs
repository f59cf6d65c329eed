/*
 * Lays out a centered white card with a title label, a content host and a right-aligned button
 * row, one under the other. Setting TitleText shows or hides the label through UpdateTitle.
 * Setting MainContent moves the view into the host through the property's change callback. Setting
 * Buttons rebuilds the row. The title and the button row start hidden and appear only once there
 * is text or at least one button.
 */
using System.Collections.Generic;
using Common.Controls;
using Xamarin.Forms;

namespace Common.Views.Popups
{
	/// <summary>
	/// The app's dialog popup: a card with a title, the content the subclass sets (MainContent, in
	/// XAML) and a row of buttons (Buttons).
	/// </summary>
	public class CalbedexPopup : ExtendedPopupPage
	{
		public static readonly BindableProperty MainContentProperty =
			BindableProperty.Create(nameof(MainContent), typeof(View), typeof(CalbedexPopup), null, propertyChanged: (b, o, n) => ((CalbedexPopup)b)._contentHost.Content = (View)n);

		public static readonly BindableProperty TitleTextProperty =
			BindableProperty.Create(nameof(TitleText), typeof(string), typeof(CalbedexPopup), null, propertyChanged: (b, o, n) => ((CalbedexPopup)b).UpdateTitle());

		readonly Label _titleLabel;
		readonly ContentView _contentHost;
		readonly StackLayout _buttonRow;
		List<PopupButton> _buttons = new List<PopupButton>();

		public CalbedexPopup()
		{
			_titleLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = 17,
				HorizontalTextAlignment = TextAlignment.Center,
				IsVisible = false,
			};
			_contentHost = new ContentView();
			_buttonRow = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.End,
				IsVisible = false,
			};

			Content = new Frame
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(24),
				CornerRadius = 8,
				Padding = new Thickness(16),
				BackgroundColor = Color.White,
				Content = new StackLayout
				{
					Spacing = 12,
					Children = { _titleLabel, _contentHost, _buttonRow },
				},
			};
		}

		/// <summary>
		/// The popup's own content, between title and buttons.
		/// </summary>
		public View MainContent
		{
			get { return (View)GetValue(MainContentProperty); }
			set { SetValue(MainContentProperty, value); }
		}

		public string TitleText
		{
			get { return (string)GetValue(TitleTextProperty); }
			set { SetValue(TitleTextProperty, value); }
		}

		/// <summary>
		/// The buttons under the content, left to right.
		/// </summary>
		public List<PopupButton> Buttons
		{
			get { return _buttons; }
			set
			{
				// A null list counts as empty, so the getter never returns null.
				_buttons = value ?? new List<PopupButton>();
				// The row is rebuilt on every assignment. Adding to or removing from the returned
				// list afterwards does not change the row until the list is assigned again.
				_buttonRow.Children.Clear();
				foreach (var button in _buttons)
				{
					_buttonRow.Children.Add(button);
				}
				_buttonRow.IsVisible = _buttons.Count > 0;
			}
		}

		void UpdateTitle()
		{
			_titleLabel.Text = TitleText;
			// A null or empty title hides the label instead of leaving a blank line above the
			// content.
			_titleLabel.IsVisible = !string.IsNullOrEmpty(TitleText);
		}
	}
}
