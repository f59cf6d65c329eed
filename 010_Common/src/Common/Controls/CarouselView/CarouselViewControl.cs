/*
 * Shows one item of a collection at a time by inflating the item template for the item at Position
 * and making the result the content view. Swipe gestures and an optional timer call MoveBy, which
 * computes the next position and writes it to Position. That change reruns ShowCurrent, as a new
 * source or a new template does. AutoplayGeneration lets a newer autoplay setting stop the timers
 * started for older ones.
 */
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Common.Controls.CarouselView
{
	/// <summary>
	/// Pages through <see cref="ItemsSource"/> one item at a time, each drawn with
	/// <see cref="ItemTemplate"/>. A swipe moves <see cref="Position"/> (wrapping around with
	/// <see cref="InfiniteScrolling"/>); with <see cref="AutoplayInterval"/> seconds set it moves on
	/// by itself.
	/// </summary>
	public class CarouselViewControl : ContentView
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());
		/// <summary>
		/// The binding is two-way, so moves made by swipes or autoplay flow back to a bound view
		/// model.
		/// </summary>
		public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());
		public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselViewControl), true);
		public static readonly BindableProperty InfiniteScrollingProperty = BindableProperty.Create(nameof(InfiniteScrolling), typeof(bool), typeof(CarouselViewControl), false);
		public static readonly BindableProperty InterPageSpacingProperty = BindableProperty.Create(nameof(InterPageSpacing), typeof(int), typeof(CarouselViewControl), 0);
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(CarouselViewOrientation), typeof(CarouselViewControl), CarouselViewOrientation.Horizontal);
		public static readonly BindableProperty AutoplayIntervalProperty = BindableProperty.Create(nameof(AutoplayInterval), typeof(int), typeof(CarouselViewControl), 0, propertyChanged: (b, o, n) => ((CarouselViewControl)b).StartAutoplay());

		public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
		public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
		public int Position { get { return (int)GetValue(PositionProperty); } set { SetValue(PositionProperty, value); } }
		public bool IsSwipeEnabled { get { return (bool)GetValue(IsSwipeEnabledProperty); } set { SetValue(IsSwipeEnabledProperty, value); } }
		public bool InfiniteScrolling { get { return (bool)GetValue(InfiniteScrollingProperty); } set { SetValue(InfiniteScrollingProperty, value); } }
		public int InterPageSpacing { get { return (int)GetValue(InterPageSpacingProperty); } set { SetValue(InterPageSpacingProperty, value); } }
		public CarouselViewOrientation Orientation { get { return (CarouselViewOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

		/// <summary>
		/// Seconds between automatic moves to the next item; 0 for none.
		/// </summary>
		public int AutoplayInterval { get { return (int)GetValue(AutoplayIntervalProperty); } set { SetValue(AutoplayIntervalProperty, value); } }

		/// <summary>
		/// Bumped on every AutoplayInterval change; a running timer stops once this value no longer
		/// equals the one it captured.
		/// </summary>
		int AutoplayGeneration;

		public int Count
		{
			// Enumerates the whole source each time it is read; a null source counts as 0.
			get { return ItemsSource?.Cast<object>().Count() ?? 0; }
		}

		public CarouselViewControl()
		{
			var swipeNext = new SwipeGestureRecognizer();
			var swipePrevious = new SwipeGestureRecognizer();
			swipeNext.Swiped += (s, e) => { if (IsSwipeEnabled) MoveBy(1); };
			swipePrevious.Swiped += (s, e) => { if (IsSwipeEnabled) MoveBy(-1); };
			// Keeps the swipe directions in line with Orientation: horizontal uses a left swipe
			// for next and a right swipe for previous, and vertical uses up and down. A null
			// property name also triggers the update, since it means any property may have
			// changed.
			PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(Orientation) || e.PropertyName == null)
				{
					swipeNext.Direction = Orientation == CarouselViewOrientation.Horizontal ? SwipeDirection.Left : SwipeDirection.Up;
					swipePrevious.Direction = Orientation == CarouselViewOrientation.Horizontal ? SwipeDirection.Right : SwipeDirection.Down;
				}
			};
			// Set directly because the default orientation raises no PropertyChanged.
			swipeNext.Direction = SwipeDirection.Left;
			swipePrevious.Direction = SwipeDirection.Right;
			GestureRecognizers.Add(swipeNext);
			GestureRecognizers.Add(swipePrevious);
		}

		/// <summary>
		/// Moves the position by <paramref name="step"/> items: stopping at the ends, or wrapping
		/// around with <see cref="InfiniteScrolling"/>.
		/// </summary>
		public void MoveBy(int step)
		{
			var count = Count;
			if (count == 0)
				return;

			var position = Position + step;
			// Wrap example with 5 items: from 4, a step of 1 gives 5 % 5 = 0; from 0, a step of -1
			// gives ((-1 % 5) + 5) % 5 = 4. The added count is needed because C# % keeps the sign
			// of the dividend. Without wrapping, the same two steps stay at 4 and at 0.
			if (InfiniteScrolling)
				position = ((position % count) + count) % count;
			else
				position = Math.Max(0, Math.Min(count - 1, position));
			Position = position;
		}

		void ShowCurrent()
		{
			// Copies the source into a list so that the clamped index can address it.
			var items = ItemsSource?.Cast<object>().ToList();
			if (items == null || items.Count == 0)
			{
				Content = null;
				return;
			}

			// Position is not limited when it is set from outside, so it is clamped here: with 3
			// items, Position 7 shows the item at index 2 and Position -1 shows the one at index
			// 0.
			var item = items[Math.Max(0, Math.Min(items.Count - 1, Position))];
			// A DataTemplateSelector picks a template for each item, and a plain template is used
			// as it is. A missing template, or one that does not create a View, leaves the
			// carousel empty.
			var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
			var view = template?.CreateContent() as View;
			if (view != null)
				view.BindingContext = item;
			Content = view;
		}

		void StartAutoplay()
		{
			// The counter is incremented before the interval check, so setting the interval to 0
			// also invalidates every running timer.
			var generation = ++AutoplayGeneration;
			if (AutoplayInterval <= 0)
				return;

			Device.StartTimer(TimeSpan.FromSeconds(AutoplayInterval), () =>
			{
				// Returning false stops the platform timer; returning true keeps it repeating
				// every interval.
				if (generation != AutoplayGeneration || AutoplayInterval <= 0)
					return false;
				MoveBy(1);
				return true;
			});
		}
	}
}
