/*
 * Builds a dashboard row in code: a hairline on top, then the title and the horizontal detail side
 * by side, the vertical detail below them, a host for the caller's view and an accessory image.
 * All bindable properties share one callback that reruns UpdateEntry, which reapplies every value
 * and hides the parts that are empty. Taps hand the binding context to the events as a
 * DashboardItem, or as null when the context is of another type.
 */
using System;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Dashboard
{
	/// <summary>
	/// One row of a dashboard card: title, a detail beside and one under it, an optional view on the
	/// right and an accessory. A tap raises <see cref="DashboardEntryTapped"/> with the row's item;
	/// the more button raises <see cref="MoreButtonTapped"/>.
	/// </summary>
	public class DashboardEntryView : ContentView
	{
		public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string), null);
		public static readonly BindableProperty HorizontalDetailProperty = Create(nameof(HorizontalDetail), typeof(string), null);
		public static readonly BindableProperty VerticalDetailProperty = Create(nameof(VerticalDetail), typeof(string), null);
		public static readonly BindableProperty RightContentViewProperty = Create(nameof(RightContentView), typeof(View), null);
		public static readonly BindableProperty AccessoryProperty = Create(nameof(Accessory), typeof(AccessoryType), AccessoryType.None);

		/// <summary>
		/// Shared helper: any property change reruns UpdateEntry on that view, whatever the old and
		/// new values.
		/// </summary>
		static BindableProperty Create(string name, Type type, object defaultValue)
		{
			return BindableProperty.Create(name, type, typeof(DashboardEntryView), defaultValue, propertyChanged: (b, o, n) => ((DashboardEntryView)b).UpdateEntry());
		}

		public event EventHandler<DashboardItem> DashboardEntryTapped;
		public event EventHandler<DashboardItem> MoreButtonTapped;

		readonly Label TitleLabel;
		readonly Label HorizontalDetailLabel;
		readonly Label VerticalDetailLabel;
		readonly ContentView RightContentHost;
		readonly Image AccessoryImage;

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public string HorizontalDetail { get { return (string)GetValue(HorizontalDetailProperty); } set { SetValue(HorizontalDetailProperty, value); } }
		public string VerticalDetail { get { return (string)GetValue(VerticalDetailProperty); } set { SetValue(VerticalDetailProperty, value); } }
		public View RightContentView { get { return (View)GetValue(RightContentViewProperty); } set { SetValue(RightContentViewProperty, value); } }
		public AccessoryType Accessory { get { return (AccessoryType)GetValue(AccessoryProperty); } set { SetValue(AccessoryProperty, value); } }

		public DashboardEntryView()
		{
			TitleLabel = new Label { FontSize = 15, TextColor = CalbedexColors.Black, LineBreakMode = LineBreakMode.WordWrap };
			HorizontalDetailLabel = new Label { FontSize = 13, TextColor = CalbedexColors.Gray, VerticalTextAlignment = TextAlignment.Center };
			VerticalDetailLabel = new Label { FontSize = 13, TextColor = CalbedexColors.Gray, MaxLines = 2, LineBreakMode = LineBreakMode.TailTruncation };
			RightContentHost = new ContentView { VerticalOptions = LayoutOptions.Center };
			AccessoryImage = new Image { WidthRequest = 20, VerticalOptions = LayoutOptions.Center };
			// The accessory has its own tap gesture, so it can report the more button separately
			// from a tap on the row.
			AccessoryImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnMoreTapped) });

			var texts = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Children = { TitleLabel, HorizontalDetailLabel } }, VerticalDetailLabel } };
			var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(17, 10, 10, 10), Children = { texts, RightContentHost, AccessoryImage } };
			row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
			Content = new StackLayout { Spacing = 0, Children = { new Hairline(), row } };
			UpdateEntry();
		}

		public void OnTapped()
		{
			DashboardEntryTapped?.Invoke(this, BindingContext as DashboardItem);
		}

		public void OnMoreTapped()
		{
			// Only the More accessory raises MoreButtonTapped; a tap on a disclosure arrow counts
			// as a tap on the row.
			if (Accessory == AccessoryType.More)
				MoreButtonTapped?.Invoke(this, BindingContext as DashboardItem);
			else
				OnTapped();
		}

		void UpdateEntry()
		{
			// Skips the update until the constructor has built the child views; the constructor's
			// own call then applies the defaults.
			if (TitleLabel == null)
				return;

			TitleLabel.Text = Title;
			HorizontalDetailLabel.Text = HorizontalDetail;
			// Empty details are hidden rather than left as blank labels, so they take no space in
			// the layout.
			HorizontalDetailLabel.IsVisible = !string.IsNullOrEmpty(HorizontalDetail);
			VerticalDetailLabel.Text = VerticalDetail;
			VerticalDetailLabel.IsVisible = !string.IsNullOrEmpty(VerticalDetail);
			RightContentHost.Content = RightContentView;
			// None, or any value other than More and DisclosureIndicator, leaves the source null,
			// and the next line then hides the image.
			AccessoryImage.Source = Accessory == AccessoryType.More ? "More.png" : Accessory == AccessoryType.DisclosureIndicator ? "DisclosureIndicator.png" : null;
			AccessoryImage.IsVisible = AccessoryImage.Source != null;
		}
	}
}
