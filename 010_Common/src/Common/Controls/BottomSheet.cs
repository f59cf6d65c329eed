using System;
using System.Threading.Tasks;
using Common.DependencyServices;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A sheet that slides up from the bottom of a <see cref="BottomSheetLayout"/>. It opens to
	/// <see cref="OpeningHeight"/>, can be dragged between <see cref="MinHeight"/>,
	/// <see cref="MedHeight"/> and (when allowed) the full container, and slides out on
	/// <see cref="Close"/>. Above the sheet an optional <see cref="TopDrawerContent"/> rides along.
	/// </summary>
	public class BottomSheet : Frame
	{
		public static readonly BindableProperty TopDrawerContentProperty =
			BindableProperty.Create(nameof(TopDrawerContent), typeof(View), typeof(BottomSheet), null, propertyChanged: (b, o, n) => ((BottomSheet)b).TopHost.Content = (View)n);

		public static readonly BindableProperty BottomSheetContentProperty =
			BindableProperty.Create(nameof(BottomSheetContent), typeof(View), typeof(BottomSheet), null, propertyChanged: (b, o, n) => ((BottomSheet)b).SheetHost.Content = (View)n);

		public event EventHandler Appearing;
		public event EventHandler Appeared;
		public event EventHandler Disappearing;
		public event EventHandler Disappeared;

		readonly ContentView TopHost;
		readonly ContentView SheetHost;
		readonly Frame SheetFrame;
		double PanStartHeight;

		public View TopDrawerContent
		{
			get { return (View)GetValue(TopDrawerContentProperty); }
			set { SetValue(TopDrawerContentProperty, value); }
		}

		public View BottomSheetContent
		{
			get { return (View)GetValue(BottomSheetContentProperty); }
			set { SetValue(BottomSheetContentProperty, value); }
		}

		public bool AllowFullscreen { get; set; }
		public bool CloseOnBackgroundClicked { get; set; }
		public bool AccountForSafeAreaInset { get; set; }

		/// <summary>
		/// Height of the area the sheet moves in (the page's content).
		/// </summary>
		public double ContainerHeight { get; set; }

		/// <summary>
		/// Builds the compact content shown while the sheet is at its smallest, if the sheet has one.
		/// </summary>
		public Func<View> SmallContent { get; set; }

		public uint AnimationDuration { get; set; } = 250;

		public bool IsAnimating { get; private set; }
		public bool IsOpen { get; private set; }

		/// <summary>
		/// How far the sheet is moved up from hidden: minus its visible height.
		/// </summary>
		public double TotalYTranslation { get; private set; }

		public virtual double MinHeight
		{
			get { return 100; }
		}

		public virtual double MedHeight
		{
			get { return ContainerHeight > 0 ? ContainerHeight / 2 : MinHeight; }
		}

		public virtual double OpeningHeight
		{
			get { return MedHeight; }
		}

		/// <summary>
		/// The tallest the sheet may be dragged.
		/// </summary>
		public double MaxHeight
		{
			get { return AllowFullscreen && ContainerHeight > 0 ? ContainerHeight : Math.Max(MedHeight, MinHeight); }
		}

		public BottomSheet() : this(new BottomSheetConfiguration())
		{
		}

		public BottomSheet(BottomSheetConfiguration configuration)
		{
			configuration = configuration ?? new BottomSheetConfiguration();
			AllowFullscreen = configuration.AllowFullscreen;
			CloseOnBackgroundClicked = configuration.CloseOnBackgroundClicked;
			AccountForSafeAreaInset = configuration.AccountForSafeAreaInset;

			TopHost = new ContentView();
			SheetHost = new ContentView();
			var grabber = new BoxView { HeightRequest = 5, WidthRequest = 36, CornerRadius = 2.5, Color = Common.Utilities.CalbedexColors.GrayLight, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 6) };
			SheetFrame = new Frame { Padding = 0, CornerRadius = 10, HasShadow = false, Content = new StackLayout { Spacing = 0, Children = { grabber, SheetHost } } };

			var pan = new PanGestureRecognizer();
			pan.PanUpdated += Pan_PanUpdated;
			SheetFrame.GestureRecognizers.Add(pan);

			Content = new StackLayout { Spacing = 0, Children = { TopHost, SheetFrame } };
			VerticalOptions = LayoutOptions.End;
			Padding = 0;
			BackgroundColor = Color.Transparent;
			HasShadow = true;
		}

		/// <summary>
		/// Slides the sheet in to <see cref="OpeningHeight"/>.
		/// </summary>
		public virtual async Task Open()
		{
			Appearing?.Invoke(this, EventArgs.Empty);
			IsOpen = true;
			await AnimateTo(OpeningHeight);
			Appeared?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Slides the sheet out.
		/// </summary>
		public virtual async Task Close()
		{
			if (!IsOpen)
				return;
			Disappearing?.Invoke(this, EventArgs.Empty);
			await AnimateTo(0);
			IsOpen = false;
			Disappeared?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Moves the sheet to show <paramref name="height"/> of it.
		/// </summary>
		public async Task AnimateTo(double height)
		{
			height = Math.Max(0, height);
			IsAnimating = true;
			try
			{
				TotalYTranslation = -height;
				if (height > 0)
					ScrollableAreaChanged((int)Math.Max(0, height - TopHost.Height));
				var target = ContainerHeight > 0 ? Math.Max(0, Math.Min(ContainerHeight, Height) - height) : 0;
				if (AnimationDuration > 0 && Height > 0)
					await this.TranslateTo(0, target, AnimationDuration, Easing.CubicOut);
				else
					TranslationY = target;
			}
			finally
			{
				IsAnimating = false;
			}
		}

		/// <summary>
		/// The height the sheet snaps to when let go at <paramref name="height"/>: the nearest of
		/// its minimum, medium and maximum heights.
		/// </summary>
		public double GetSnapHeight(double height)
		{
			var candidates = new[] { MinHeight, MedHeight, MaxHeight };
			var best = candidates[0];
			foreach (var candidate in candidates)
			{
				if (Math.Abs(candidate - height) < Math.Abs(best - height))
					best = candidate;
			}
			return best;
		}

		async void Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
		{
			switch (e.StatusType)
			{
				case GestureStatus.Started:
					PanStartHeight = -TotalYTranslation;
					SetInnerScrollViewScrollDisable(true);
					break;
				case GestureStatus.Running:
					var height = Math.Max(MinHeight, Math.Min(MaxHeight, PanStartHeight - e.TotalY));
					TotalYTranslation = -height;
					TranslationY = ContainerHeight > 0 ? Math.Max(0, Math.Min(ContainerHeight, Height) - height) : 0;
					break;
				case GestureStatus.Completed:
				case GestureStatus.Canceled:
					SetInnerScrollViewScrollDisable(false);
					await AnimateTo(GetSnapHeight(-TotalYTranslation));
					break;
			}
		}

		/// <summary>
		/// The height left for the sheet's scrolling part changed.
		/// </summary>
		public virtual void ScrollableAreaChanged(int height)
		{
		}

		/// <summary>
		/// How far the sheet's own scroll view is scrolled; while it is scrolled, a drag scrolls it
		/// instead of moving the sheet.
		/// </summary>
		public virtual double InnerScrollViewScrollY()
		{
			return 0;
		}

		/// <summary>
		/// Stops the sheet's own scroll view from scrolling while the sheet is dragged.
		/// </summary>
		public virtual void SetInnerScrollViewScrollDisable(bool disable)
		{
		}

		/// <summary>
		/// The bottom safe area, when the sheet accounts for it.
		/// </summary>
		protected double GetSafeAreaBottom()
		{
			return AccountForSafeAreaInset ? DependencyServiceFactory.AppUtils?.GetSafeAreaInset().Bottom ?? 0 : 0;
		}
	}
}
