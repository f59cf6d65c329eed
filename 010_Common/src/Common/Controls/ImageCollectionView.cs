/*
 * Lays out the ImageCollectionItem entries of Items in a grid of Columns equal columns, each cell
 * a 90-high cropped thumbnail with a checkmark shown while the item is selected. Setting Items
 * moves the CollectionChanged subscription from the old collection to the new one. Any change,
 * whether of the property or inside the collection, rebuilds the whole grid. Every rebuild, and
 * Dispose, first passes this view's own tag to CachedImage.DisposeImagesWithTag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A scrolling grid of image thumbnails with a footer text. A tap runs
	/// <see cref="ItemTappedCommand"/> with the item, or, without that command, selects or deselects
	/// the item (<see cref="SelectedItems"/>); a long press runs <see cref="ItemLongPressedCommand"/>.
	/// </summary>
	public class ImageCollectionView : ContentView, IDisposable
	{
		public static readonly BindableProperty ItemsProperty =
			BindableProperty.Create(nameof(Items), typeof(IEnumerable), typeof(ImageCollectionView), null, propertyChanged: (b, o, n) => ((ImageCollectionView)b).OnItemsChanged((IEnumerable)o, (IEnumerable)n));

		public static readonly BindableProperty FooterTextProperty =
			BindableProperty.Create(nameof(FooterText), typeof(string), typeof(ImageCollectionView), null, propertyChanged: (b, o, n) => ((ImageCollectionView)b).Footer.Text = (string)n);

		/// <summary>
		/// Thumbnails per row.
		/// </summary>
		public static int Columns = 4;

		readonly ScrollView Scroller;
		readonly Grid ImageGrid;
		readonly Label Footer;
		/// <summary>
		/// A new GUID for each instance keeps this view's tag distinct from every other view's.
		/// </summary>
		readonly string DisposeTag = $"image_collection_{Guid.NewGuid()}";

		public event EventHandler<ImageCollectionItem> ItemLongPressed;

		public IEnumerable Items { get { return (IEnumerable)GetValue(ItemsProperty); } set { SetValue(ItemsProperty, value); } }
		public string FooterText { get { return (string)GetValue(FooterTextProperty); } set { SetValue(FooterTextProperty, value); } }
		public ICommand ItemTappedCommand { get; set; }
		public ICommand ItemLongPressedCommand { get; set; }

		public Thickness ScrollViewPadding
		{
			get { return Scroller.Padding; }
			set { Scroller.Padding = value; }
		}

		/// <summary>
		/// Built anew on each read from the items' IsSelected flags, in item order; it is an empty
		/// list when Items is null.
		/// </summary>
		public List<ImageCollectionItem> SelectedItems
		{
			get { return Items?.OfType<ImageCollectionItem>().Where(x => x.IsSelected).ToList() ?? new List<ImageCollectionItem>(); }
		}

		public ImageCollectionView()
		{
			ImageGrid = new Grid { RowSpacing = 2, ColumnSpacing = 2 };
			Footer = new Label { FontSize = 13, TextColor = CalbedexColors.Gray, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(15, 15, 15, 30) };
			Scroller = new ScrollView { Content = new StackLayout { Spacing = 0, Children = { ImageGrid, Footer } } };
			Content = Scroller;
		}

		void OnItemsChanged(IEnumerable oldItems, IEnumerable newItems)
		{
			if (oldItems is INotifyCollectionChanged oldCollection)
				oldCollection.CollectionChanged -= Items_CollectionChanged;
			if (newItems is INotifyCollectionChanged newCollection)
				newCollection.CollectionChanged += Items_CollectionChanged;
			BuildGrid();
		}

		void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			BuildGrid();
		}

		void BuildGrid()
		{
			// Old children and column definitions are removed before new ones are added, so no
			// cell or column is left over from the previous build.
			CachedImage.DisposeImagesWithTag(DisposeTag);
			ImageGrid.Children.Clear();
			ImageGrid.ColumnDefinitions.Clear();
			for (var i = 0; i < Columns; i++)
				ImageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var index = 0;
			foreach (var item in Items?.OfType<ImageCollectionItem>() ?? Enumerable.Empty<ImageCollectionItem>())
			{
				// Entries that aren't ImageCollectionItem are skipped and take no cell. Row and
				// column come from the running index: with 4 columns the sixth item (index 5) goes
				// to column 1 of row 1.
				ImageGrid.Children.Add(CreateThumbnail(item), index % Columns, index / Columns);
				index++;
			}
		}

		View CreateThumbnail(ImageCollectionItem item)
		{
			var image = new CachedImage { Aspect = Aspect.AspectFill, DownsampleToViewSize = true, DisposeTag = DisposeTag, HeightRequest = 90, SourceUrl = item.Url };
			var check = new Image { Source = "CheckmarkFilled.png", WidthRequest = 22, HeightRequest = 22, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, Margin = 4, IsVisible = item.IsSelected };
			// Keeps the checkmark in step whenever IsSelected changes later, whether through a tap
			// here or from outside.
			item.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(ImageCollectionItem.IsSelected))
					check.IsVisible = item.IsSelected;
			};

			var cell = new Grid { Children = { image, check } };
			cell.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnItemTapped(item)) });
			return cell;
		}

		/// <summary>
		/// What a tap on an item does.
		/// </summary>
		public void OnItemTapped(ImageCollectionItem item)
		{
			// With a command set, a tap never toggles selection, even when CanExecute refuses;
			// without a command, the tap flips IsSelected.
			if (ItemTappedCommand != null)
			{
				if (ItemTappedCommand.CanExecute(item))
					ItemTappedCommand.Execute(item);
			}
			else
			{
				item.IsSelected = !item.IsSelected;
			}
		}

		/// <summary>
		/// What a long press on an item does.
		/// </summary>
		public void OnItemLongPressed(ImageCollectionItem item)
		{
			// The event fires first and always; the command runs only if it allows the item.
			ItemLongPressed?.Invoke(this, item);
			if (ItemLongPressedCommand?.CanExecute(item) ?? false)
				ItemLongPressedCommand.Execute(item);
		}

		public void Dispose()
		{
			// Unhooks from the current collection so that its changes no longer rebuild this view.
			if (Items is INotifyCollectionChanged collection)
				collection.CollectionChanged -= Items_CollectionChanged;
			CachedImage.DisposeImagesWithTag(DisposeTag);
			ImageGrid.Children.Clear();
		}
	}
}
