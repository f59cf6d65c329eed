/*
 * Sizes a popup card from the screen rather than from its parent's constraints. OnMeasure takes
 * the main page's size as the screen, measures the content with the base Frame and passes both to
 * GetPopupSize. GetPopupSize then applies the percentages, the margin, the height cap and dynamic
 * sizing. Every sizing property invalidates the measure when it changes, so the card resizes
 * without any further calls.
 */
using System;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The card of a popup, sized as a percentage of the screen. With <see cref="DynamicSize"/> it is
	/// only as tall as its content needs, up to that percentage (and <see cref="MaxHeight"/>);
	/// <see cref="FullScreen"/> fills the screen.
	/// </summary>
	public class PopupFrame : Frame
	{
		public static readonly BindableProperty PercentWidthProperty = Create(nameof(PercentWidth), 90d);
		public static readonly BindableProperty PercentHeightProperty = Create(nameof(PercentHeight), 70d);
		public static readonly BindableProperty PopupMarginProperty = Create(nameof(PopupMargin), 0d);
		/// <summary>
		/// Defaults to infinity, so out of the box only the percentage limits the height.
		/// </summary>
		public static readonly BindableProperty MaxHeightProperty = Create(nameof(MaxHeight), double.PositiveInfinity);
		public static readonly BindableProperty DynamicSizeProperty =
			BindableProperty.Create(nameof(DynamicSize), typeof(bool), typeof(PopupFrame), false, propertyChanged: (b, o, n) => ((PopupFrame)b).InvalidateMeasure());
		public static readonly BindableProperty FullScreenProperty =
			BindableProperty.Create(nameof(FullScreen), typeof(bool), typeof(PopupFrame), false, propertyChanged: (b, o, n) => ((PopupFrame)b).InvalidateMeasure());

		/// <summary>
		/// The four double properties share this factory, so a change to any of them triggers a new
		/// measure.
		/// </summary>
		static BindableProperty Create(string name, double defaultValue)
		{
			return BindableProperty.Create(name, typeof(double), typeof(PopupFrame), defaultValue, propertyChanged: (b, o, n) => ((PopupFrame)b).InvalidateMeasure());
		}

		public double PercentWidth { get { return (double)GetValue(PercentWidthProperty); } set { SetValue(PercentWidthProperty, value); } }
		public double PercentHeight { get { return (double)GetValue(PercentHeightProperty); } set { SetValue(PercentHeightProperty, value); } }
		public double PopupMargin { get { return (double)GetValue(PopupMarginProperty); } set { SetValue(PopupMarginProperty, value); } }
		public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
		public bool DynamicSize { get { return (bool)GetValue(DynamicSizeProperty); } set { SetValue(DynamicSizeProperty, value); } }
		public bool FullScreen { get { return (bool)GetValue(FullScreenProperty); } set { SetValue(FullScreenProperty, value); } }

		public PopupFrame()
		{
			HorizontalOptions = LayoutOptions.Center;
			VerticalOptions = LayoutOptions.Center;
			CornerRadius = 8;
			HasShadow = true;
		}

		/// <summary>
		/// The size the card takes on a screen of the given size.
		/// </summary>
		public Size GetPopupSize(double screenWidth, double screenHeight, double contentHeight)
		{
			// Full screen ignores the percentages, the margin, MaxHeight and the content height.
			if (FullScreen)
				return new Size(screenWidth, screenHeight);

			// The margin is taken off both sides, and the result never drops below zero. Example:
			// a screen 400 wide at 90 percent with margin 10 gives 360 - 20 = 340.
			var width = Math.Max(0, screenWidth * PercentWidth / 100d - 2 * PopupMargin);
			// Height is the smaller of the percentage height and MaxHeight, with zero as the
			// floor. Example: a screen 800 high at 70 percent with margin 10 gives 560 - 20 = 540;
			// with MaxHeight 500 it becomes 500.
			var height = Math.Max(0, Math.Min(screenHeight * PercentHeight / 100d - 2 * PopupMargin, MaxHeight));
			// With DynamicSize, shorter content shrinks the card; for example, content 300 high
			// under a 500 limit gives 300. Taller content still gets only the limit.
			if (DynamicSize && contentHeight < height)
				height = contentHeight;
			return new Size(width, height);
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var screen = Application.Current?.MainPage;
			// The main page's size is used once it has a positive width or height; until then the
			// parent's constraint is used.
			var screenWidth = screen != null && screen.Width > 0 ? screen.Width : widthConstraint;
			var screenHeight = screen != null && screen.Height > 0 ? screen.Height : heightConstraint;
			// No percentage can be taken of an unbounded axis, so the plain Frame measure is
			// returned.
			if (double.IsInfinity(screenWidth) || double.IsInfinity(screenHeight))
				return base.OnMeasure(widthConstraint, heightConstraint);

			var content = base.OnMeasure(widthConstraint, heightConstraint);
			var size = GetPopupSize(screenWidth, screenHeight, content.Request.Height);
			// The minimum equals the request, so the card does not shrink below the computed size.
			return new SizeRequest(size, size);
		}
	}
}
