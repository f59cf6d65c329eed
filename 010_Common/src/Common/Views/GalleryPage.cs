using System;
using System.Collections.Generic;
using Common.Controls;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// Shows images one at a time, swiped sideways, starting with the one given. The close button
	/// raises Closed: the caller takes the page off the screen. Toolbar items handed in get this page
	/// as their command parameter, so their command knows which gallery (and CurrentItem) they act on.
	/// </summary>
	public class GalleryPage : ContentPage
	{
		public event EventHandler Closed;

		GalleryViewModel ViewModel => (GalleryViewModel)BindingContext;

		readonly CarouselView _carousel;

		/// <summary>
		/// The image shown now.
		/// </summary>
		public GalleryItem CurrentItem => ViewModel.CurrentItem;

		public PageStyle PageStyle { get; }

		public CloseStyle CloseStyle { get; }

		public GalleryPage(string currentURL, List<GalleryItem> items, List<ToolbarItem> toolbarItems = null, PageStyle pageStyle = PageStyle.Normal, CloseStyle closeStyle = CloseStyle.Default)
		{
			PageStyle = pageStyle;
			CloseStyle = closeStyle;
			BindingContext = new GalleryViewModel(currentURL, items);
			this.SetBinding(TitleProperty, nameof(GalleryViewModel.PageTitle));
			BackgroundColor = pageStyle == PageStyle.Modal ? Color.Black : Color.White;

			_carousel = new CarouselView
			{
				ItemsSource = ViewModel.Items,
				Loop = false,
				ItemTemplate = new DataTemplate(() =>
				{
					var image = new Image { Aspect = Aspect.AspectFit };
					image.SetBinding(Image.SourceProperty, nameof(GalleryItem.ImageURL), converter: new ImageUrlConverter());
					return image;
				}),
			};
			_carousel.CurrentItem = ViewModel.CurrentItem;
			_carousel.CurrentItemChanged += (s, e) =>
			{
				if (e.CurrentItem is GalleryItem item)
				{
					ViewModel.CurrentItem = item;
				}
			};

			var positionLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = pageStyle == PageStyle.Modal ? Color.White : Color.Black,
			};
			positionLabel.SetBinding(Label.TextProperty, nameof(GalleryViewModel.PositionText));

			Content = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto },
				},
				Children =
				{
					_carousel,
				},
			};
			((Grid)Content).Children.Add(positionLabel, 0, 1);

			// A page shown modally or with an explicit close style has its own close button;
			// a pushed page with the default style closes with the back button.
			if (pageStyle == PageStyle.Modal || closeStyle != CloseStyle.Default)
			{
				ToolbarItems.Add(new ToolbarItem
				{
					Text = closeStyle == CloseStyle.Backwards ? L.T("Back") : L.T("Close"),
					IconImageSource = closeStyle == CloseStyle.Backwards ? "ArrowLeft.png" : "Close.png",
					Order = ToolbarItemOrder.Primary,
					Command = new Command(OnClosed),
				});
			}
			if (toolbarItems != null)
			{
				foreach (var item in toolbarItems)
				{
					item.CommandParameter = this;
					ToolbarItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Takes an image out of the gallery.
		/// </summary>
		public void RemoveItem(GalleryItem item)
		{
			ViewModel.RemoveItem(item);
			if (ViewModel.CurrentItem != null)
			{
				_carousel.CurrentItem = ViewModel.CurrentItem;
			}
		}

		void OnClosed()
		{
			Closed?.Invoke(this, EventArgs.Empty);
		}

		protected override bool OnBackButtonPressed()
		{
			OnClosed();
			return true;
		}

		/// <summary>
		/// An image URL to an image source: web addresses are loaded from the web, anything else is a
		/// local file.
		/// </summary>
		class ImageUrlConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				var url = value as string;
				if (string.IsNullOrEmpty(url))
				{
					return null;
				}
				if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
				{
					return ImageSource.FromUri(uri);
				}
				return ImageSource.FromFile(url);
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return null;
			}
		}
	}
}
