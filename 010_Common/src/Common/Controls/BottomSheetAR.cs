using System;
using System.Windows.Input;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The sheet at the bottom of the AR page for the picked element: its name (tap: the element's
	/// page; the info icon: its properties), a folder marker when it has files, a peel button, an
	/// optional asset button and the primary button (new registration, or choose). <see cref="Show"/>
	/// opens it; <see cref="Hide"/> closes it and raises Hidden, then Disappeared.
	/// </summary>
	public class BottomSheetAR : ContentView
	{
		public event EventHandler Hidden;
		public event EventHandler Disappeared;

		readonly Label _title;
		readonly Image _folderImage;
		readonly Button _primaryButton;
		readonly ImageButton _peelButton;
		readonly ImageButton _assetButton;
		readonly ImageButton _infoButton;

		public ICommand PrimaryButtonCommand { get => _primaryButton.Command; set => _primaryButton.Command = value; }
		public ICommand PeelButtonCommand { get => _peelButton.Command; set => _peelButton.Command = value; }
		public ICommand InfoButtonCommand { get => _infoButton.Command; set => _infoButton.Command = value; }
		public ICommand TitleButtonCommand { get; set; }

		public string PrimaryButtonTitle { get => _primaryButton.Text; set => _primaryButton.Text = value; }
		public string PrimaryButtonImage { get => (_primaryButton.ImageSource as FileImageSource)?.File; set => _primaryButton.ImageSource = value; }
		public bool PrimaryButtonEnabled { get => _primaryButton.IsEnabled; set => _primaryButton.IsEnabled = value; }
		public bool PrimaryButtonVisible { get => _primaryButton.IsVisible; set => _primaryButton.IsVisible = value; }

		public string AssetButtonImage { get => (_assetButton.Source as FileImageSource)?.File; set => _assetButton.Source = value; }
		public bool AssetButtonVisible { get => _assetButton.IsVisible; set => _assetButton.IsVisible = value; }

		public bool FolderImageIsVisible { get => _folderImage.IsVisible; set => _folderImage.IsVisible = value; }

		public string Title => _title.Text;

		/// <summary>
		/// The height of the page area the sheet sits in.
		/// </summary>
		public double ContainerHeight { get; set; }

		/// <summary>
		/// Whether a tap beside the sheet closes it.
		/// </summary>
		public bool CloseOnBackgroundClicked { get; set; } = true;

		public BottomSheetAR()
		{
			IsVisible = false;
			VerticalOptions = LayoutOptions.End;

			_title = new Label { FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
			_title.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => TitleButtonCommand?.Execute(null)) });
			_folderImage = new Image { Source = "Folder.png", WidthRequest = 20, HeightRequest = 20, IsVisible = false };
			_infoButton = new ImageButton { Source = "Info.png", WidthRequest = 32, HeightRequest = 32, BackgroundColor = Color.Transparent };
			_peelButton = new ImageButton { Source = "CubeRemove.png", WidthRequest = 40, HeightRequest = 40, BackgroundColor = Color.Transparent };
			_assetButton = new ImageButton { WidthRequest = 40, HeightRequest = 40, BackgroundColor = Color.Transparent, IsVisible = false };
			_primaryButton = new Button { FontAttributes = FontAttributes.Bold, TextColor = Color.White, BackgroundColor = CalbedexColors.CalbedexGreen, HorizontalOptions = LayoutOptions.EndAndExpand };

			Content = new Frame
			{
				CornerRadius = 8,
				Padding = new Thickness(12),
				Margin = new Thickness(8),
				HasShadow = true,
				BackgroundColor = Color.White,
				Content = new StackLayout
				{
					Spacing = 8,
					Children =
					{
						new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _title, _folderImage, _infoButton } },
						new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _peelButton, _assetButton, _primaryButton } },
					},
				},
			};
		}

		/// <summary>
		/// Opens the sheet for an element with the given name and colour.
		/// </summary>
		public void Show(string title, Color titleColor)
		{
			_title.Text = title;
			_title.TextColor = titleColor == Color.Default ? Color.Black : titleColor;
			IsVisible = true;
		}

		/// <summary>
		/// Closes the sheet (when open): Hidden, then Disappeared.
		/// </summary>
		public void Hide()
		{
			if (!IsVisible)
				return;
			IsVisible = false;
			Hidden?.Invoke(this, EventArgs.Empty);
			Disappeared?.Invoke(this, EventArgs.Empty);
		}
	}
}
