/*
 * Draws a card from a header grid, a divider and a host for content supplied by the caller,
 * stacked inside a white rounded frame. Every bindable property shares one change callback that
 * reruns UpdateCard. UpdateCard reapplies the whole state rather than the single changed value, so
 * the card always matches the current properties. The constructor builds the controls first and
 * then calls UpdateCard once, because default values raise no change callbacks.
 */
using System;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A white card with a header (title, badge and, when clickable, an arrow) over its
	/// <see cref="ContainerView"/>. Tapping a clickable header raises <see cref="HeaderClicked"/>.
	/// </summary>
	public class CalbedexCardView : ContentView
	{
		public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string), null);
		public static readonly BindableProperty ContainerViewProperty = Create(nameof(ContainerView), typeof(View), null);
		public static readonly BindableProperty ShowsContentProperty = Create(nameof(ShowsContent), typeof(bool), true);
		public static readonly BindableProperty HeaderClickableProperty = Create(nameof(HeaderClickable), typeof(bool), true);
		public static readonly BindableProperty ShowHeaderDividerProperty = Create(nameof(ShowHeaderDivider), typeof(bool), true);
		public static readonly BindableProperty BadgeDisplayValueProperty = Create(nameof(BadgeDisplayValue), typeof(string), null);
		public static readonly BindableProperty BadgeColorProperty = Create(nameof(BadgeColor), typeof(Color), CalbedexColors.Red);
		public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), typeof(Color), Color.Default);

		/// <summary>
		/// Shared helper: the change callback ignores the old and new values and just reruns
		/// UpdateCard on the card that changed.
		/// </summary>
		static BindableProperty Create(string name, Type type, object defaultValue)
		{
			return BindableProperty.Create(name, type, typeof(CalbedexCardView), defaultValue, propertyChanged: (b, o, n) => ((CalbedexCardView)b).UpdateCard());
		}

		public event EventHandler HeaderClicked;

		/// <summary>
		/// Card and CardLayout are protected so subclasses can reach the frame and the stack of
		/// header, divider and content.
		/// </summary>
		protected readonly Frame Card;
		protected readonly StackLayout CardLayout;
		readonly Grid Header;
		readonly Label TitleLabel;
		readonly Label BadgeLabel;
		readonly Image Arrow;
		readonly Hairline Divider;
		readonly ContentView ContainerHost;

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public View ContainerView { get { return (View)GetValue(ContainerViewProperty); } set { SetValue(ContainerViewProperty, value); } }
		public bool ShowsContent { get { return (bool)GetValue(ShowsContentProperty); } set { SetValue(ShowsContentProperty, value); } }
		public bool HeaderClickable { get { return (bool)GetValue(HeaderClickableProperty); } set { SetValue(HeaderClickableProperty, value); } }
		public bool ShowHeaderDivider { get { return (bool)GetValue(ShowHeaderDividerProperty); } set { SetValue(ShowHeaderDividerProperty, value); } }
		public string BadgeDisplayValue { get { return (string)GetValue(BadgeDisplayValueProperty); } set { SetValue(BadgeDisplayValueProperty, value); } }
		public Color BadgeColor { get { return (Color)GetValue(BadgeColorProperty); } set { SetValue(BadgeColorProperty, value); } }
		public Color BorderColor { get { return (Color)GetValue(BorderColorProperty); } set { SetValue(BorderColorProperty, value); } }

		public CalbedexCardView()
		{
			TitleLabel = new Label { FontSize = 17, FontAttributes = FontAttributes.Bold, TextColor = CalbedexColors.GrayDark, VerticalTextAlignment = TextAlignment.Center };
			BadgeLabel = new Label { FontSize = 12, TextColor = CalbedexColors.White, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Padding = new Thickness(6, 1), VerticalOptions = LayoutOptions.Center };
			Arrow = new Image { Source = "DisclosureIndicator.png", WidthRequest = 12, VerticalOptions = LayoutOptions.Center };
			// Column 0 takes all the remaining width for the title, while the badge and arrow
			// columns size to their content, so the badge and arrow stay at the right edge.
			Header = new Grid { Padding = new Thickness(17, 12), ColumnSpacing = 8, ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } } };
			Header.Children.Add(TitleLabel, 0, 0);
			Header.Children.Add(BadgeLabel, 1, 0);
			Header.Children.Add(Arrow, 2, 0);
			Header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnHeaderTapped) });

			Divider = new Hairline();
			ContainerHost = new ContentView();
			CardLayout = new StackLayout { Spacing = 0, Children = { Header, Divider, ContainerHost } };
			Card = new Frame { Padding = 0, CornerRadius = 5, HasShadow = false, BackgroundColor = CalbedexColors.White, Content = CardLayout };
			Content = Card;
			Padding = new Thickness(10, 5);
			UpdateCard();
		}

		/// <summary>
		/// A tap on the header: raises <see cref="HeaderClicked"/> when the header is clickable.
		/// </summary>
		public void OnHeaderTapped()
		{
			// The arrow's visibility and this check both follow HeaderClickable, so a header
			// without an arrow never raises the event.
			if (HeaderClickable)
				HeaderClicked?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void UpdateCard()
		{
			// Skips the update while the child views are not yet built, since every access below
			// needs them.
			if (Card == null)
				return;

			TitleLabel.Text = Title;
			BadgeLabel.Text = BadgeDisplayValue;
			BadgeLabel.BackgroundColor = BadgeColor;
			// A badge shows only for a non-empty value other than "0": "3" shows it, while null,
			// "" and "0" all hide it.
			BadgeLabel.IsVisible = !string.IsNullOrEmpty(BadgeDisplayValue) && BadgeDisplayValue != "0";
			Arrow.IsVisible = HeaderClickable;
			// The divider separates the header from the content, so it hides whenever the content
			// is hidden, even when ShowHeaderDivider is true.
			Divider.IsVisible = ShowHeaderDivider && ShowsContent;
			// The content view stays attached while hidden; ShowsContent only toggles the host's
			// visibility.
			ContainerHost.Content = ContainerView;
			ContainerHost.IsVisible = ShowsContent;
			Card.BorderColor = BorderColor;
		}
	}
}
