using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The bubble shown at a tapped spot of a drawing or 3D view: a title (with an icon and a folder
	/// marker), a primary button and extra icon buttons. <see cref="ComputeSize"/> places it beside
	/// the spot inside its container; <see cref="Close"/> hides it.
	/// </summary>
	public class DrawingCallout : ContentView
	{
		public event EventHandler Hidden;
		public event EventHandler Disappeared;

		/// <summary>
		/// Space kept between the bubble and the container's edges (a field, so a side can be changed alone).
		/// </summary>
		public Thickness FrameMargin = new Thickness(10);

		readonly Label TitleLabel;
		readonly Image TitleIconImage;
		readonly Image FolderImage;
		readonly PrimaryFrameButton PrimaryButton;
		readonly StackLayout ButtonRow;
		readonly Frame Bubble;
		readonly List<DrawingCalloutButton> Buttons = new List<DrawingCalloutButton>();

		string _TitleText;
		Color _TitleColor = CalbedexColors.Black;
		string _TitleIcon;
		bool _FolderImageIsVisible;
		bool _ShowPrimaryButton = true;

		/// <summary>
		/// Keep the title's line even while it has no text, so the bubble does not jump when it comes.
		/// </summary>
		public bool UsePhantomLabel { get; set; }

		public ICommand PrimaryButtonCommand { get { return PrimaryButton.ButtonCommand; } set { PrimaryButton.ButtonCommand = value; } }
		public ICommand TitleCommand { get; set; }
		public ICommand TitleIconCommand { get; set; }
		public string PrimaryButtonText { get { return PrimaryButton.Title; } set { PrimaryButton.Title = value; } }
		public string PrimaryButtonDetailText { get { return PrimaryButton.Detail; } set { PrimaryButton.Detail = value; } }
		public double ContainerHeight { get; set; }

		public string PrimaryButtonIcon
		{
			get { return (PrimaryButton.Image as FileImageSource)?.File; }
			set { PrimaryButton.Image = string.IsNullOrEmpty(value) ? null : value; }
		}

		public bool ShowPrimaryButton { get { return _ShowPrimaryButton; } set { _ShowPrimaryButton = value; Update(); } }
		public string TitleText { get { return _TitleText; } set { _TitleText = value; Update(); } }
		public Color TitleColor { get { return _TitleColor; } set { _TitleColor = value; Update(); } }
		public string TitleIcon { get { return _TitleIcon; } set { _TitleIcon = value; Update(); } }
		public bool FolderImageIsVisible { get { return _FolderImageIsVisible; } set { _FolderImageIsVisible = value; Update(); } }

		public DrawingCallout()
		{
			TitleLabel = new Label { FontSize = 15, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
			TitleLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Execute(TitleCommand)) });
			TitleIconImage = new Image { WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
			TitleIconImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Execute(TitleIconCommand)) });
			FolderImage = new Image { Source = "Folder.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center };
			PrimaryButton = new PrimaryFrameButton { HorizontalOptions = LayoutOptions.FillAndExpand };
			ButtonRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 6, Children = { PrimaryButton } };

			var titleRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { TitleLabel, FolderImage, TitleIconImage } };
			Bubble = new Frame { Padding = 10, CornerRadius = 8, HasShadow = true, BackgroundColor = CalbedexColors.White, Content = new StackLayout { Spacing = 8, Children = { titleRow, ButtonRow } } };
			Content = Bubble;
			HorizontalOptions = LayoutOptions.Start;
			VerticalOptions = LayoutOptions.Start;
			Update();
		}

		static void Execute(ICommand command)
		{
			if (command?.CanExecute(null) ?? false)
				command.Execute(null);
		}

		/// <summary>
		/// Adds an icon button after the primary button.
		/// </summary>
		public void Add(DrawingCalloutButton button)
		{
			Buttons.Add(button);
			ButtonRow.Children.Add(new SecondaryFrameButton
			{
				Image = string.IsNullOrEmpty(button.Image) ? null : button.Image,
				Title = button.Text,
				ButtonCommand = new ClickCommand(button.Invoke),
				VerticalOptions = LayoutOptions.Center
			});
		}

		/// <summary>
		/// Sizes the bubble for a container of <paramref name="containerWidth"/> ×
		/// <paramref name="containerHeight"/> and places it above the spot
		/// (<paramref name="x"/>, <paramref name="y"/>), or below it when there is no room above,
		/// kept inside <see cref="FrameMargin"/>. With <paramref name="show"/> it is made visible.
		/// </summary>
		public Rectangle ComputeSize(int containerWidth, int containerHeight, int x, int y, bool show)
		{
			var width = Math.Max(0, Math.Min(320, containerWidth - FrameMargin.Left - FrameMargin.Right));
			var size = Bubble.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
			var height = size.Height > 0 ? size.Height : 110;

			var left = Math.Max(FrameMargin.Left, Math.Min(containerWidth - FrameMargin.Right - width, x - width / 2));
			var top = y - height - 15;
			if (top < FrameMargin.Top)
				top = y + 15;
			top = Math.Max(FrameMargin.Top, Math.Min(containerHeight - FrameMargin.Bottom - height, top));

			var bounds = new Rectangle(left, top, width, height);
			WidthRequest = width;
			Margin = new Thickness(left, top, 0, 0);
			if (show)
				IsVisible = true;
			return bounds;
		}

		/// <summary>
		/// Hides the bubble and takes it out of its parent.
		/// </summary>
		public void Close()
		{
			IsVisible = false;
			Hidden?.Invoke(this, EventArgs.Empty);
			if (Parent is Layout<View> layout)
				layout.Children.Remove(this);
			Disappeared?.Invoke(this, EventArgs.Empty);
		}

		void Update()
		{
			if (TitleLabel == null)
				return;
			TitleLabel.Text = TitleText;
			TitleLabel.TextColor = TitleColor;
			TitleLabel.IsVisible = UsePhantomLabel || !string.IsNullOrEmpty(TitleText);
			TitleIconImage.Source = string.IsNullOrEmpty(TitleIcon) ? null : TitleIcon;
			TitleIconImage.IsVisible = !string.IsNullOrEmpty(TitleIcon);
			FolderImage.IsVisible = FolderImageIsVisible;
			PrimaryButton.IsVisible = ShowPrimaryButton;
		}
	}
}
