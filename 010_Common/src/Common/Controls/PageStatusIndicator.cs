/*
 * Lays a status view over a page: either a spinner, or a title, a detail and a retry button. The
 * children are built once in the constructor and afterwards only shown, hidden and relabelled.
 * Every bindable property is created through one helper whose change callback reruns Update, so
 * any change recomputes all visibility from the current values together. The spinner takes
 * precedence over the text block. A button tap first raises ButtonClicked and then runs
 * ButtonCommand.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The state shown over a page's content while it has nothing else to show: a spinner while
	/// loading, or a title, a detail and a retry button. While it shows nothing its content is hidden
	/// and it lets taps through.
	/// </summary>
	public class PageStatusIndicator : ContentView
	{
		public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string), null);
		public static readonly BindableProperty DetailProperty = Create(nameof(Detail), typeof(string), null);
		public static readonly BindableProperty ShowTextProperty = Create(nameof(ShowText), typeof(bool), false);
		public static readonly BindableProperty ShowActivityIndicatorProperty = Create(nameof(ShowActivityIndicator), typeof(bool), false);
		public static readonly BindableProperty ButtonTitleProperty = Create(nameof(ButtonTitle), typeof(string), null);
		public static readonly BindableProperty ButtonVisibleProperty = Create(nameof(ButtonVisible), typeof(bool), false);
		public static readonly BindableProperty ButtonCommandProperty = Create(nameof(ButtonCommand), typeof(ICommand), null);
		public static readonly BindableProperty FadeAnimationEnabledProperty = Create(nameof(FadeAnimationEnabled), typeof(bool), false);

		/// <summary>
		/// All eight properties share this factory so that each one refreshes the view; a property
		/// added without it would not update what is shown.
		/// </summary>
		static BindableProperty Create(string name, Type type, object defaultValue)
		{
			return BindableProperty.Create(name, type, typeof(PageStatusIndicator), defaultValue, propertyChanged: (b, o, n) => ((PageStatusIndicator)b).Update());
		}

		public event EventHandler ButtonClicked;

		/// <summary>
		/// These are created once in the constructor; Update only changes their text, visibility
		/// and spinning state.
		/// </summary>
		readonly ActivityIndicator Spinner;
		readonly Label TitleLabel;
		readonly Label DetailLabel;
		readonly Button Button;
		readonly StackLayout StatusLayout;

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public string Detail { get { return (string)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
		public bool ShowText { get { return (bool)GetValue(ShowTextProperty); } set { SetValue(ShowTextProperty, value); } }
		public bool ShowActivityIndicator { get { return (bool)GetValue(ShowActivityIndicatorProperty); } set { SetValue(ShowActivityIndicatorProperty, value); } }
		public string ButtonTitle { get { return (string)GetValue(ButtonTitleProperty); } set { SetValue(ButtonTitleProperty, value); } }
		public bool ButtonVisible { get { return (bool)GetValue(ButtonVisibleProperty); } set { SetValue(ButtonVisibleProperty, value); } }
		public ICommand ButtonCommand { get { return (ICommand)GetValue(ButtonCommandProperty); } set { SetValue(ButtonCommandProperty, value); } }
		public bool FadeAnimationEnabled { get { return (bool)GetValue(FadeAnimationEnabledProperty); } set { SetValue(FadeAnimationEnabledProperty, value); } }

		public PageStatusIndicator()
		{
			Spinner = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center };
			TitleLabel = new Label { FontSize = 17, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
			DetailLabel = new Label { FontSize = 14, HorizontalTextAlignment = TextAlignment.Center };
			Button = new Button { HorizontalOptions = LayoutOptions.Center, BackgroundColor = Color.Transparent };
			// The event is raised even when the command is null or cannot run; the command itself
			// runs only when CanExecute(null) returns true.
			Button.Clicked += (s, e) =>
			{
				ButtonClicked?.Invoke(this, EventArgs.Empty);
				if (ButtonCommand?.CanExecute(null) ?? false)
					ButtonCommand.Execute(null);
			};

			Content = StatusLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				Padding = new Thickness(30, 0),
				Children = { Spinner, TitleLabel, DetailLabel, Button }
			};
			// Runs once with the defaults, so the view starts hidden and passes input through,
			// because ShowText and ShowActivityIndicator both default to false.
			Update();
		}

		void Update()
		{
			// A property callback that runs before the constructor has assigned StatusLayout is
			// skipped; the constructor's own call to Update then applies the values.
			if (StatusLayout == null)
				return;

			Spinner.IsRunning = Spinner.IsVisible = ShowActivityIndicator;
			TitleLabel.Text = Title;
			// Text parts show only when ShowText is on and the spinner is off. For example,
			// ShowText true with ShowActivityIndicator true shows only the spinner. An empty title
			// or detail hides its own label.
			TitleLabel.IsVisible = ShowText && !ShowActivityIndicator && !string.IsNullOrEmpty(Title);
			DetailLabel.Text = Detail;
			DetailLabel.IsVisible = ShowText && !ShowActivityIndicator && !string.IsNullOrEmpty(Detail);
			// An empty or null ButtonTitle falls back to L.T("Try again").
			Button.Text = string.IsNullOrEmpty(ButtonTitle) ? Common.Utilities.L.T("Try again") : ButtonTitle;
			// The button does not depend on the title or detail: with ButtonVisible on, it shows
			// even when both labels are empty.
			Button.IsVisible = ShowText && !ShowActivityIndicator && ButtonVisible;

			var showing = ShowActivityIndicator || ShowText;
			StatusLayout.IsVisible = showing;
			InputTransparent = !showing;
		}
	}
}
