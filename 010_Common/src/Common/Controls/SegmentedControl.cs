using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A row of segments of which at most one is selected. Selecting an id that no option has selects
	/// nothing; a deselectable control may also have nothing selected. <see cref="ValueChanged"/> is
	/// raised whenever the selection changes.
	/// </summary>
	public class SegmentedControl : View
	{
		public enum HeightSizes
		{
			Small,
			Normal,
			Large
		}

		public static readonly BindableProperty ChildrenProperty =
			BindableProperty.Create(nameof(Children), typeof(List<SegmentedControlOption>), typeof(SegmentedControl), null,
				propertyChanged: (b, o, n) => ((SegmentedControl)b).OnChildrenChanged());

		public static readonly BindableProperty SelectedOptionIDProperty =
			BindableProperty.Create(nameof(SelectedOptionID), typeof(string), typeof(SegmentedControl), null, BindingMode.TwoWay,
				propertyChanged: (b, o, n) => ((SegmentedControl)b).ValueChanged?.Invoke(b, EventArgs.Empty));

		public static readonly BindableProperty TintColorProperty =
			BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default);

		public static readonly BindableProperty IsDeselectableProperty =
			BindableProperty.Create(nameof(IsDeselectable), typeof(bool), typeof(SegmentedControl), false);

		public static readonly BindableProperty ApportionsSegmentWidthsByContentProperty =
			BindableProperty.Create(nameof(ApportionsSegmentWidthsByContent), typeof(bool), typeof(SegmentedControl), false);

		public static readonly BindableProperty HeightSizeProperty =
			BindableProperty.Create(nameof(HeightSize), typeof(HeightSizes), typeof(SegmentedControl), HeightSizes.Normal);

		public event EventHandler ValueChanged;

		public List<SegmentedControlOption> Children
		{
			get { return (List<SegmentedControlOption>)GetValue(ChildrenProperty) ?? new List<SegmentedControlOption>(); }
			set { SetValue(ChildrenProperty, value); }
		}

		/// <summary>
		/// The id of the selected option, or null.
		/// </summary>
		public string SelectedOptionID
		{
			get { return (string)GetValue(SelectedOptionIDProperty); }
			set { SetValue(SelectedOptionIDProperty, value); }
		}

		public SegmentedControlOption SelectedOption
		{
			get { return Children.FirstOrDefault(x => x.ID == SelectedOptionID); }
		}

		/// <summary>
		/// The data of the selected option, or null.
		/// </summary>
		public string SelectedData
		{
			get { return SelectedOption?.Data; }
		}

		public Color TintColor
		{
			get { return (Color)GetValue(TintColorProperty); }
			set { SetValue(TintColorProperty, value); }
		}

		public bool IsDeselectable
		{
			get { return (bool)GetValue(IsDeselectableProperty); }
			set { SetValue(IsDeselectableProperty, value); }
		}

		public bool ApportionsSegmentWidthsByContent
		{
			get { return (bool)GetValue(ApportionsSegmentWidthsByContentProperty); }
			set { SetValue(ApportionsSegmentWidthsByContentProperty, value); }
		}

		public HeightSizes HeightSize
		{
			get { return (HeightSizes)GetValue(HeightSizeProperty); }
			set { SetValue(HeightSizeProperty, value); }
		}

		/// <summary>
		/// The height of the control in dp for its <see cref="HeightSize"/>.
		/// </summary>
		public double GetHeightSize()
		{
			switch (HeightSize)
			{
				case HeightSizes.Small:
					return 28;
				case HeightSizes.Large:
					return 44;
				default:
					return 34;
			}
		}

		/// <summary>
		/// Selects the option with this id; an id no option has selects nothing.
		/// </summary>
		public void Select(string optionID)
		{
			SelectedOptionID = Children.Any(x => x.ID == optionID) ? optionID : null;
		}

		/// <summary>
		/// What a tap on a segment does: selects it, or, on a deselectable control, clears the
		/// selection when the segment was already selected.
		/// </summary>
		public void Tap(string optionID)
		{
			if (IsDeselectable && SelectedOptionID == optionID)
				SelectedOptionID = null;
			else
				Select(optionID);
		}

		void OnChildrenChanged()
		{
			// A selection whose option is gone no longer holds.
			if (SelectedOptionID != null && !Children.Any(x => x.ID == SelectedOptionID))
				SelectedOptionID = null;
			InvalidateMeasure();
		}

		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			var height = HeightRequest > 0 ? HeightRequest : GetHeightSize();
			var width = WidthRequest > 0 ? WidthRequest : Math.Min(double.IsInfinity(widthConstraint) ? 80 * Children.Count : widthConstraint, 80 * Math.Max(1, Children.Count));
			return new SizeRequest(new Size(width, height));
		}
	}
}
