/*
 * Builds a task row in code under a top hairline. The row holds a coloured status dot, up to two
 * lines of title, a one-line detail, a modified label, a 44-point preview thumbnail and a more
 * icon. Every bindable property reruns UpdateEntry, which reapplies all values and hides empty
 * texts and a missing thumbnail. A tap on the row raises DashboardEntryTapped and a tap on the
 * more icon raises MoreButtonTapped. Both pass the binding context as a DashboardItem, or null for
 * other types.
 */
using System;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Dashboard
{
	/// <summary>
	/// A task row of a dashboard card: status colour, title, detail, when it changed, a preview
	/// thumbnail and a more button.
	/// </summary>
	public class DashboardTaskEntryView : ContentView
	{
		public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string), null);
		public static readonly BindableProperty DetailProperty = Create(nameof(Detail), typeof(string), null);
		public static readonly BindableProperty TaskColorProperty = Create(nameof(TaskColor), typeof(Color), Color.Default);
		public static readonly BindableProperty ModifiedStringProperty = Create(nameof(ModifiedString), typeof(string), null);
		public static readonly BindableProperty PreviewThumbnailUrlProperty = Create(nameof(PreviewThumbnailUrl), typeof(string), null);
		public static readonly BindableProperty PreviewThumbnailDisposeTagProperty = Create(nameof(PreviewThumbnailDisposeTag), typeof(string), null);

		/// <summary>
		/// Shared helper: any change reruns UpdateEntry, whichever property changed.
		/// </summary>
		static BindableProperty Create(string name, Type type, object defaultValue)
		{
			return BindableProperty.Create(name, type, typeof(DashboardTaskEntryView), defaultValue, propertyChanged: (b, o, n) => ((DashboardTaskEntryView)b).UpdateEntry());
		}

		public event EventHandler<DashboardItem> DashboardEntryTapped;
		public event EventHandler<DashboardItem> MoreButtonTapped;

		readonly BoxView StatusCircle;
		readonly Label TitleLabel;
		readonly Label DetailLabel;
		readonly Label ModifiedLabel;
		readonly CachedImage Thumbnail;

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		public string Detail { get { return (string)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
		public Color TaskColor { get { return (Color)GetValue(TaskColorProperty); } set { SetValue(TaskColorProperty, value); } }
		public string ModifiedString { get { return (string)GetValue(ModifiedStringProperty); } set { SetValue(ModifiedStringProperty, value); } }
		public string PreviewThumbnailUrl { get { return (string)GetValue(PreviewThumbnailUrlProperty); } set { SetValue(PreviewThumbnailUrlProperty, value); } }
		public string PreviewThumbnailDisposeTag { get { return (string)GetValue(PreviewThumbnailDisposeTagProperty); } set { SetValue(PreviewThumbnailDisposeTagProperty, value); } }

		public DashboardTaskEntryView()
		{
			// A corner radius of half the 12-point size turns the box into a circle.
			StatusCircle = new BoxView { WidthRequest = 12, HeightRequest = 12, CornerRadius = 6, VerticalOptions = LayoutOptions.Center };
			TitleLabel = new Label { FontSize = 15, TextColor = CalbedexColors.Black, MaxLines = 2, LineBreakMode = LineBreakMode.TailTruncation };
			DetailLabel = new Label { FontSize = 13, TextColor = CalbedexColors.Gray, MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation };
			ModifiedLabel = new Label { FontSize = 12, TextColor = CalbedexColors.Gray };
			Thumbnail = new CachedImage { WidthRequest = 44, HeightRequest = 44, Aspect = Aspect.AspectFill, DownsampleToViewSize = true, VerticalOptions = LayoutOptions.Center };
			var more = new Image { Source = "More.png", WidthRequest = 20, VerticalOptions = LayoutOptions.Center };
			// Unlike DashboardEntryView, the more icon always raises MoreButtonTapped and never
			// falls back to a row tap.
			more.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => MoreButtonTapped?.Invoke(this, BindingContext as DashboardItem)) });

			var texts = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { TitleLabel, DetailLabel, ModifiedLabel } };
			var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(17, 10, 10, 10), Children = { StatusCircle, texts, Thumbnail, more } };
			row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => DashboardEntryTapped?.Invoke(this, BindingContext as DashboardItem)) });
			Content = new StackLayout { Spacing = 0, Children = { new Hairline(), row } };
			UpdateEntry();
		}

		void UpdateEntry()
		{
			// Skips the update until the constructor has built the child views; the constructor's
			// own call then applies the defaults.
			if (TitleLabel == null)
				return;

			StatusCircle.Color = TaskColor;
			TitleLabel.Text = Title;
			DetailLabel.Text = Detail;
			DetailLabel.IsVisible = !string.IsNullOrEmpty(Detail);
			ModifiedLabel.Text = ModifiedString;
			ModifiedLabel.IsVisible = !string.IsNullOrEmpty(ModifiedString);
			// The dispose tag is assigned before the URL, so the image already carries this row's
			// tag when its source changes.
			Thumbnail.DisposeTag = PreviewThumbnailDisposeTag;
			Thumbnail.SourceUrl = PreviewThumbnailUrl;
			// The URL is passed on even when it is empty; only the visibility depends on it, so a
			// row without a preview takes no space for one.
			Thumbnail.IsVisible = !string.IsNullOrEmpty(PreviewThumbnailUrl);
		}
	}
}
