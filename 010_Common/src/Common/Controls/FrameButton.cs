/*
 * A Frame whose content is a grid holding a stack of image and texts, with a badge label over it
 * in the same cell. Every bindable property is made through Create, whose change callback runs
 * UpdateViews, so changing any one of them rewrites all the child views from the current values. A
 * tap goes through OnTapped, which checks IsEnabled, raises ButtonClicked, runs ButtonCommand when
 * it allows, and may dim the button and fade it back. Views whose text or image is empty are
 * hidden.
 */
using System;
using System.Windows.Input;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A framed button: an image and a title (with an optional detail line under it) side by side or
	/// stacked, and an optional badge. A tap raises <see cref="ButtonClicked"/> and runs
	/// <see cref="ButtonCommand"/>, unless the button is disabled.
	/// </summary>
	public class FrameButton : Frame
	{
		/// <summary>
		/// The defaults give a grey-dark title at size 14, a detail at size 12 whose Color.Default
		/// means "use the title colour", a vertical layout, 5 of inner padding on each side, and
		/// centred text with tail truncation.
		/// </summary>
		public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string), null);
		public static readonly BindableProperty DetailProperty = Create(nameof(Detail), typeof(string), null);
		public static readonly BindableProperty ImageProperty = Create(nameof(Image), typeof(ImageSource), null);
		public static readonly BindableProperty TitleColorProperty = Create(nameof(TitleColor), typeof(Color), CalbedexColors.GrayDark);
		public static readonly BindableProperty TitleFontSizeProperty = Create(nameof(TitleFontSize), typeof(double), 14d);
		public static readonly BindableProperty DetailColorProperty = Create(nameof(DetailColor), typeof(Color), Color.Default);
		public static readonly BindableProperty DetailFontSizeProperty = Create(nameof(DetailFontSize), typeof(double), 12d);
		public static readonly BindableProperty TitleFontAttributesProperty = Create(nameof(TitleFontAttributes), typeof(FontAttributes), FontAttributes.None);
		public static readonly BindableProperty TintColorProperty = Create(nameof(TintColor), typeof(Color), Color.Default);
		public static readonly BindableProperty OrientationProperty = Create(nameof(Orientation), typeof(StackOrientation), StackOrientation.Vertical);
		public static readonly BindableProperty InnerPaddingProperty = Create(nameof(InnerPadding), typeof(Thickness), new Thickness(5));
		public static readonly BindableProperty HorizontalTextAlignmentProperty = Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), TextAlignment.Center);
		public static readonly BindableProperty LineBreakModeProperty = Create(nameof(LineBreakMode), typeof(LineBreakMode), LineBreakMode.TailTruncation);
		public static readonly BindableProperty BadgeProperty = Create(nameof(Badge), typeof(string), null);
		public static readonly BindableProperty AllowBadgeToResizeButtonProperty = Create(nameof(AllowBadgeToResizeButton), typeof(bool), false);
		public static readonly BindableProperty ButtonCommandProperty = Create(nameof(ButtonCommand), typeof(ICommand), null);
		public static readonly BindableProperty DoOpacityHighlightingProperty = Create(nameof(DoOpacityHighlighting), typeof(bool), false);

		/// <summary>
		/// Registers a property owned by FrameButton with UpdateViews as its change callback.
		/// Callbacks fire only when a value changes, so the defaults are applied by the
		/// constructor's own call to UpdateViews.
		/// </summary>
		static BindableProperty Create(string name, Type type, object defaultValue)
		{
			return BindableProperty.Create(name, type, typeof(FrameButton), defaultValue, propertyChanged: (b, o, n) => ((FrameButton)b).UpdateViews());
		}

		public event EventHandler ButtonClicked;

		readonly StackLayout ContentLayout;
		readonly Image ImageView;
		readonly Label TitleLabel;
		readonly Label DetailLabel;
		readonly Label BadgeLabel;

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public string Detail { get { return (string)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
		public ImageSource Image { get { return (ImageSource)GetValue(ImageProperty); } set { SetValue(ImageProperty, value); } }
		public Color TitleColor { get { return (Color)GetValue(TitleColorProperty); } set { SetValue(TitleColorProperty, value); } }

		/// <summary>
		/// The converter lets XAML give the size as a named font size as well as a number.
		/// </summary>
		[TypeConverter(typeof(FontSizeConverter))]
		public double TitleFontSize { get { return (double)GetValue(TitleFontSizeProperty); } set { SetValue(TitleFontSizeProperty, value); } }

		/// <summary>
		/// The detail's colour; by default the title's.
		/// </summary>
		public Color DetailColor { get { return (Color)GetValue(DetailColorProperty); } set { SetValue(DetailColorProperty, value); } }

		[TypeConverter(typeof(FontSizeConverter))]
		public double DetailFontSize { get { return (double)GetValue(DetailFontSizeProperty); } set { SetValue(DetailFontSizeProperty, value); } }

		public FontAttributes TitleFontAttributes { get { return (FontAttributes)GetValue(TitleFontAttributesProperty); } set { SetValue(TitleFontAttributesProperty, value); } }
		public Color TintColor { get { return (Color)GetValue(TintColorProperty); } set { SetValue(TintColorProperty, value); } }
		public StackOrientation Orientation { get { return (StackOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
		public Thickness InnerPadding { get { return (Thickness)GetValue(InnerPaddingProperty); } set { SetValue(InnerPaddingProperty, value); } }
		public TextAlignment HorizontalTextAlignment { get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); } set { SetValue(HorizontalTextAlignmentProperty, value); } }
		public LineBreakMode LineBreakMode { get { return (LineBreakMode)GetValue(LineBreakModeProperty); } set { SetValue(LineBreakModeProperty, value); } }

		/// <summary>
		/// Text of the badge in the corner; none when empty.
		/// </summary>
		public string Badge { get { return (string)GetValue(BadgeProperty); } set { SetValue(BadgeProperty, value); } }

		public bool AllowBadgeToResizeButton { get { return (bool)GetValue(AllowBadgeToResizeButtonProperty); } set { SetValue(AllowBadgeToResizeButtonProperty, value); } }
		public ICommand ButtonCommand { get { return (ICommand)GetValue(ButtonCommandProperty); } set { SetValue(ButtonCommandProperty, value); } }

		/// <summary>
		/// Whether a tap briefly dims the button.
		/// </summary>
		public bool DoOpacityHighlighting { get { return (bool)GetValue(DoOpacityHighlightingProperty); } set { SetValue(DoOpacityHighlightingProperty, value); } }

		/// <summary>
		/// Shadow and frame padding are turned off; the spacing inside the button comes from
		/// InnerPadding on the inner stack instead.
		/// </summary>
		public FrameButton()
		{
			HasShadow = false;
			Padding = 0;
			ImageView = new Image { HeightRequest = 24, WidthRequest = 24, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
			TitleLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
			DetailLabel = new Label { FontSize = 12, VerticalTextAlignment = TextAlignment.Center };
			// Sits at the top end of the grid cell and is drawn over the content because it is
			// added after it.
			BadgeLabel = new Label { FontSize = 11, TextColor = Color.White, BackgroundColor = CalbedexColors.Blue, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start };
			ContentLayout = new StackLayout { Spacing = 4, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Children = { ImageView, new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center, Children = { TitleLabel, DetailLabel } } } };

			// Both children share the grid's single cell, so the badge overlaps the content
			// instead of taking its own row.
			var grid = new Grid { Children = { ContentLayout, BadgeLabel } };
			Content = grid;
			// The tap recogniser is on the frame itself, so a tap anywhere on the button, the
			// badge included, lands in OnTapped.
			GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
			UpdateViews();
		}

		/// <summary>
		/// What a tap does: raises <see cref="ButtonClicked"/> and runs the command, when enabled.
		/// </summary>
		public async void OnTapped()
		{
			// A disabled button ignores the tap entirely: no event, no command and no dimming.
			if (!IsEnabled)
				return;

			// The event is raised before the command runs, whether or not the command can execute.
			ButtonClicked?.Invoke(this, EventArgs.Empty);
			if (ButtonCommand?.CanExecute(null) ?? false)
				ButtonCommand.Execute(null);

			// Opacity drops to half at once and fades back to 1 over 250 ms. The method is async
			// void, so the fade doesn't hold up the caller.
			if (DoOpacityHighlighting)
			{
				Opacity = 0.5;
				await this.FadeTo(1, 250);
			}
		}

		/// <summary>
		/// The same space on each side between the button's edge and its image and texts
		/// (<see cref="InnerPadding"/>).
		/// </summary>
		public void SetPadding(double padding)
		{
			// Setting InnerPadding fires its callback, so the new padding is applied right away.
			InnerPadding = new Thickness(padding);
		}

		/// <summary>
		/// Padding around the detail line.
		/// </summary>
		public void SetButtonDetailLabelPadding(Thickness padding)
		{
			// Written straight to the label's Margin rather than to a bindable property, so
			// UpdateViews never overwrites it.
			DetailLabel.Margin = padding;
		}

		void UpdateViews()
		{
			// Returns until the constructor has created the child views.
			if (ContentLayout == null)
				return;

			// The orientation puts the image to the left of the texts (horizontal) or above them
			// (vertical).
			ContentLayout.Orientation = Orientation;
			ContentLayout.Padding = InnerPadding;
			ImageView.Source = Image;
			ImageView.IsVisible = Image != null;
			TitleLabel.Text = Title;
			TitleLabel.IsVisible = !string.IsNullOrEmpty(Title);
			TitleLabel.TextColor = TitleColor;
			TitleLabel.FontSize = TitleFontSize;
			TitleLabel.FontAttributes = TitleFontAttributes;
			TitleLabel.HorizontalTextAlignment = HorizontalTextAlignment;
			TitleLabel.LineBreakMode = LineBreakMode;
			DetailLabel.Text = Detail;
			DetailLabel.IsVisible = !string.IsNullOrEmpty(Detail);
			// For example, with DetailColor left at Color.Default and TitleColor red, the detail
			// is red; any other DetailColor is used as it is.
			DetailLabel.TextColor = DetailColor == Color.Default ? TitleColor : DetailColor;
			DetailLabel.FontSize = DetailFontSize;
			DetailLabel.HorizontalTextAlignment = HorizontalTextAlignment;
			BadgeLabel.Text = Badge;
			BadgeLabel.IsVisible = !string.IsNullOrEmpty(Badge);
			// The negative top and right margins of 8 push the badge past the corner, outside the
			// button's own bounds. With AllowBadgeToResizeButton set, the margin is zero and the
			// badge stays inside the cell with the content.
			BadgeLabel.Margin = AllowBadgeToResizeButton ? new Thickness(0) : new Thickness(0, -8, -8, 0);
		}
	}
}
