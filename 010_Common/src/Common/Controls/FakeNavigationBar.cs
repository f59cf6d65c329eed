/*
 * Draws a bar as a three-column grid: the left button, a centred bold title that truncates at its
 * tail, and a bold right button. Title goes straight to the label through its own change callback.
 * Every button property runs Update, which copies text, command and enabled state onto both
 * buttons and hides a button whose text is empty.
 */
using System.Windows.Input;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A navigation bar drawn inside a popup or page without one: a title between a left and a right
	/// text button.
	/// </summary>
	public class FakeNavigationBar : ContentView
	{
		/// <summary>
		/// There is no null guard here: the callback relies on the constructor having created
		/// TitleLabel. Title is not part of Update, so this callback is the only way it reaches the
		/// label.
		/// </summary>
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(FakeNavigationBar), null, propertyChanged: (b, o, n) => ((FakeNavigationBar)b).TitleLabel.Text = (string)n);
		public static readonly BindableProperty LeftButtonTextProperty = BindableProperty.Create(nameof(LeftButtonText), typeof(string), typeof(FakeNavigationBar), null, propertyChanged: (b, o, n) => ((FakeNavigationBar)b).Update());
		public static readonly BindableProperty LeftButtonCommandProperty = BindableProperty.Create(nameof(LeftButtonCommand), typeof(ICommand), typeof(FakeNavigationBar), null, propertyChanged: (b, o, n) => ((FakeNavigationBar)b).Update());
		public static readonly BindableProperty RightButtonTextProperty = BindableProperty.Create(nameof(RightButtonText), typeof(string), typeof(FakeNavigationBar), null, propertyChanged: (b, o, n) => ((FakeNavigationBar)b).Update());
		public static readonly BindableProperty RightButtonCommandProperty = BindableProperty.Create(nameof(RightButtonCommand), typeof(ICommand), typeof(FakeNavigationBar), null, propertyChanged: (b, o, n) => ((FakeNavigationBar)b).Update());
		/// <summary>
		/// Defaults to true, so the right button is enabled unless a caller sets this to false.
		/// </summary>
		public static readonly BindableProperty RightButtonIsEnabledProperty = BindableProperty.Create(nameof(RightButtonIsEnabled), typeof(bool), typeof(FakeNavigationBar), true, propertyChanged: (b, o, n) => ((FakeNavigationBar)b).Update());

		readonly Label TitleLabel;
		readonly Button LeftButton;
		readonly Button RightButton;

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public string LeftButtonText { get { return (string)GetValue(LeftButtonTextProperty); } set { SetValue(LeftButtonTextProperty, value); } }
		public ICommand LeftButtonCommand { get { return (ICommand)GetValue(LeftButtonCommandProperty); } set { SetValue(LeftButtonCommandProperty, value); } }
		public string RightButtonText { get { return (string)GetValue(RightButtonTextProperty); } set { SetValue(RightButtonTextProperty, value); } }
		public ICommand RightButtonCommand { get { return (ICommand)GetValue(RightButtonCommandProperty); } set { SetValue(RightButtonCommandProperty, value); } }
		public bool RightButtonIsEnabled { get { return (bool)GetValue(RightButtonIsEnabledProperty); } set { SetValue(RightButtonIsEnabledProperty, value); } }

		public FakeNavigationBar()
		{
			TitleLabel = new Label { FontSize = 17, FontAttributes = FontAttributes.Bold, TextColor = CalbedexColors.Black, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
			LeftButton = new Button { BackgroundColor = Color.Transparent, TextColor = CalbedexColors.CalbedexGreen };
			RightButton = new Button { BackgroundColor = Color.Transparent, TextColor = CalbedexColors.CalbedexGreen, FontAttributes = FontAttributes.Bold };

			// The auto widths let each button take the width of its text, and the star column
			// gives the title whatever is left; a hidden button takes no width.
			var grid = new Grid { HeightRequest = 50, Padding = new Thickness(5, 0), ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } } };
			grid.Children.Add(LeftButton, 0, 0);
			grid.Children.Add(TitleLabel, 1, 0);
			grid.Children.Add(RightButton, 2, 0);
			Content = grid;
			BackgroundColor = CalbedexColors.White;
			// Applies the defaults, so both buttons start hidden until they are given text.
			Update();
		}

		void Update()
		{
			// Returns until the constructor has created the buttons.
			if (LeftButton == null)
				return;
			LeftButton.Text = LeftButtonText;
			LeftButton.Command = LeftButtonCommand;
			// A button with a command but no text stays hidden, so its command can't be reached by
			// a tap.
			LeftButton.IsVisible = !string.IsNullOrEmpty(LeftButtonText);
			RightButton.Text = RightButtonText;
			RightButton.Command = RightButtonCommand;
			RightButton.IsVisible = !string.IsNullOrEmpty(RightButtonText);
			RightButton.IsEnabled = RightButtonIsEnabled;
		}
	}
}
