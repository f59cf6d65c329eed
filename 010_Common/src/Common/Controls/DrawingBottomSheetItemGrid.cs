/*
 * Builds one list row from plain properties: every setter stores its value and calls Update, which
 * copies all of them onto the child views and hides any view whose value is empty. The icon shows
 * the first non-empty value among the preview URL, the thumbnail and the icon. The counts line
 * joins only the positive counts. A tap on the row runs ItemClickCommand and a tap on the more
 * image runs MoreButtonCommand, each only when the command exists and allows it.
 */
using System.Windows.Input;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A row of the drawing bottom sheet: icon or thumbnail, title and detail (with a detail icon),
	/// counts of the properties, tasks, forms and files on the object, and a more button.
	/// </summary>
	public class DrawingBottomSheetItemGrid : Grid
	{
		/// <summary>
		/// Child views, created once in the constructor and afterwards only rewritten by Update.
		/// </summary>
		readonly CachedImage IconImage;
		readonly Label TitleLabel;
		readonly Label DetailLabel;
		readonly Image DetailIconImage;
		readonly Label CountsLabel;
		readonly Image MoreImage;

		/// <summary>
		/// Backing values for the properties below; a null or empty string hides the view it feeds.
		/// </summary>
		string _Title, _Detail, _Icon, _Thumbnail, _PreviewThumbnailUrl, _MoreButtonIcon;
		ImageSource _DetailIcon;
		Color _TintColor = Color.Default, _MoreButtonIconTintColor = Color.Default;
		int? _PropertiesCount, _TasksCount, _FormsCount, _FilesCount;

		public string Title { get { return _Title; } set { _Title = value; Update(); } }
		public string Detail { get { return _Detail; } set { _Detail = value; Update(); } }
		public string Icon { get { return _Icon; } set { _Icon = value; Update(); } }
		public string Thumbnail { get { return _Thumbnail; } set { _Thumbnail = value; Update(); } }
		public string PreviewThumbnailUrl { get { return _PreviewThumbnailUrl; } set { _PreviewThumbnailUrl = value; Update(); } }
		public ImageSource DetailIcon { get { return _DetailIcon; } set { _DetailIcon = value; Update(); } }
		public Color TintColor { get { return _TintColor; } set { _TintColor = value; Update(); } }
		public string MoreButtonIcon { get { return _MoreButtonIcon; } set { _MoreButtonIcon = value; Update(); } }
		public Color MoreButtonIconTintColor { get { return _MoreButtonIconTintColor; } set { _MoreButtonIconTintColor = value; Update(); } }
		public int? PropertiesCount { get { return _PropertiesCount; } set { _PropertiesCount = value; Update(); } }
		public int? TasksCount { get { return _TasksCount; } set { _TasksCount = value; Update(); } }
		public int? FormsCount { get { return _FormsCount; } set { _FormsCount = value; Update(); } }
		public int? FilesCount { get { return _FilesCount; } set { _FilesCount = value; Update(); } }
		public ICommand ItemClickCommand { get; set; }
		public ICommand MoreButtonCommand { get; set; }

		/// <summary>
		/// imagesDisposeTag becomes the icon CachedImage's DisposeTag, the same kind of tag
		/// ImageCollectionView passes to CachedImage.DisposeImagesWithTag. The three columns are 40
		/// wide for the icon, the remaining width for the texts, and whatever width the more image
		/// needs.
		/// </summary>
		public DrawingBottomSheetItemGrid(string imagesDisposeTag)
		{
			Padding = new Thickness(12, 8);
			ColumnSpacing = 10;
			ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			IconImage = new CachedImage { WidthRequest = 40, HeightRequest = 40, Aspect = Aspect.AspectFill, DisposeTag = imagesDisposeTag, VerticalOptions = LayoutOptions.Center };
			TitleLabel = new Label { FontSize = 15, TextColor = CalbedexColors.Black, LineBreakMode = LineBreakMode.TailTruncation };
			DetailLabel = new Label { FontSize = 13, TextColor = CalbedexColors.Gray, LineBreakMode = LineBreakMode.TailTruncation };
			DetailIconImage = new Image { WidthRequest = 14, HeightRequest = 14, VerticalOptions = LayoutOptions.Center };
			CountsLabel = new Label { FontSize = 12, TextColor = CalbedexColors.Gray };
			MoreImage = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
			// The lambda reads MoreButtonCommand at tap time, so a command assigned after
			// construction is still used.
			MoreImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Execute(MoreButtonCommand)) });

			var texts = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center, Children = { TitleLabel, new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Children = { DetailIconImage, DetailLabel } }, CountsLabel } };
			Children.Add(IconImage, 0, 0);
			Children.Add(texts, 1, 0);
			Children.Add(MoreImage, 2, 0);
			GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Execute(ItemClickCommand)) });
			// Applies the empty starting values, so a fresh row shows no icon, detail, counts or
			// more image until properties are set.
			Update();
		}

		/// <summary>
		/// Does nothing when the command is null or CanExecute(null) is false; both commands always
		/// get a null parameter.
		/// </summary>
		static void Execute(ICommand command)
		{
			if (command?.CanExecute(null) ?? false)
				command.Execute(null);
		}

		/// <summary>
		/// The counts line, e.g. "3 properties · 2 tasks"; parts without a count are left out.
		/// </summary>
		public string CountsText
		{
			get
			{
				var parts = new System.Collections.Generic.List<string>();
				// A comparison on int? is false for null, so a null, zero or negative count drops
				// its part. For example, 3 properties, null tasks, 0 forms and 2 files give "3 "
				// plus L.T("properties"), then " · ", then "2 " plus L.T("files"). With no
				// positive count the result has length zero.
				if (PropertiesCount > 0) parts.Add($"{PropertiesCount} {L.T("properties")}");
				if (TasksCount > 0) parts.Add($"{TasksCount} {L.T("tasks")}");
				if (FormsCount > 0) parts.Add($"{FormsCount} {L.T("forms")}");
				if (FilesCount > 0) parts.Add($"{FilesCount} {L.T("files")}");
				return string.Join(" · ", parts);
			}
		}

		void Update()
		{
			// Setters call this, but it returns without doing anything until the constructor has
			// created the child views.
			if (TitleLabel == null)
				return;

			TitleLabel.Text = Title;
			DetailLabel.Text = Detail;
			DetailLabel.IsVisible = !string.IsNullOrEmpty(Detail);
			DetailIconImage.Source = DetailIcon;
			DetailIconImage.IsVisible = DetailIcon != null;

			// The preview URL wins over the thumbnail, and the thumbnail over the icon. With
			// PreviewThumbnailUrl empty and Thumbnail "a.png", the image shows "a.png" even when
			// Icon is also set.
			var image = !string.IsNullOrEmpty(PreviewThumbnailUrl) ? PreviewThumbnailUrl : !string.IsNullOrEmpty(Thumbnail) ? Thumbnail : Icon;
			IconImage.SourceUrl = image;
			IconImage.IsVisible = !string.IsNullOrEmpty(image);

			var counts = CountsText;
			CountsLabel.Text = counts;
			// Hidden when no count is positive, since CountsText then has length zero.
			CountsLabel.IsVisible = counts.Length > 0;

			// The name converts to an ImageSource; without a name no source is set and the image
			// is hidden.
			MoreImage.Source = string.IsNullOrEmpty(MoreButtonIcon) ? null : MoreButtonIcon;
			MoreImage.IsVisible = !string.IsNullOrEmpty(MoreButtonIcon);
		}
	}
}
