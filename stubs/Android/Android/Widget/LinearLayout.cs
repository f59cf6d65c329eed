// Stands in for Android.Widget.LinearLayout of Mono.Android: children in a row or a column, extra room shared by weight.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register ("android/widget/LinearLayout", DoNotGenerateAcw = true)]
	public partial class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context)
			: base (context)
		{
		}

		public LinearLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected LinearLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual Orientation Orientation { get; set; } = Orientation.Horizontal;

		public virtual float WeightSum { get; set; } = -1;

		public virtual GravityFlags Gravity { get; set; } = GravityFlags.Start | GravityFlags.Top;

		public virtual bool BaselineAligned { get; set; } = true;

		public virtual void SetGravity (GravityFlags gravity) => Gravity = gravity;

		public virtual void SetHorizontalGravity (GravityFlags horizontalGravity) => Gravity = (Gravity & GravityFlags.FillVertical) | (horizontalGravity & GravityFlags.FillHorizontal);

		public virtual void SetVerticalGravity (GravityFlags verticalGravity) => Gravity = (Gravity & GravityFlags.FillHorizontal) | (verticalGravity & GravityFlags.FillVertical);

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams ()
		{
			return Orientation == Orientation.Horizontal
				? new LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				: new LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var vertical = Orientation == Orientation.Vertical;
			int total = 0, cross = 0;
			float weights = 0;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				MeasureChild (child, widthMeasureSpec, heightMeasureSpec);
				var lp = child.LayoutParameters as MarginLayoutParams;
				var margins = vertical ? (lp?.TopMargin ?? 0) + (lp?.BottomMargin ?? 0) : (lp?.LeftMargin ?? 0) + (lp?.RightMargin ?? 0);
				var crossMargins = vertical ? (lp?.LeftMargin ?? 0) + (lp?.RightMargin ?? 0) : (lp?.TopMargin ?? 0) + (lp?.BottomMargin ?? 0);
				total += (vertical ? child.MeasuredHeight : child.MeasuredWidth) + margins;
				cross = Math.Max (cross, (vertical ? child.MeasuredWidth : child.MeasuredHeight) + crossMargins);
				weights += (child.LayoutParameters as LayoutParams)?.Weight ?? 0;
			}
			var mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec;
			var padding = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
			if (weights > 0 && MeasureSpec.GetMode (mainSpec) == MeasureSpecMode.Exactly) {
				var extra = MeasureSpec.GetSize (mainSpec) - padding - total;
				var sum = WeightSum > 0 ? WeightSum : weights;
				for (int i = 0; i < ChildCount; i++) {
					var child = GetChildAt (i);
					var weight = (child.LayoutParameters as LayoutParams)?.Weight ?? 0;
					if (child.Visibility == ViewStates.Gone || weight <= 0)
						continue;
					var share = (int) (extra * weight / sum);
					if (vertical)
						child.Measure (MeasureSpec.MakeMeasureSpec (child.MeasuredWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec (Math.Max (0, child.MeasuredHeight + share), MeasureSpecMode.Exactly));
					else
						child.Measure (MeasureSpec.MakeMeasureSpec (Math.Max (0, child.MeasuredWidth + share), MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec (child.MeasuredHeight, MeasureSpecMode.Exactly));
					total += share;
				}
			}
			if (vertical)
				SetMeasuredDimension (ResolveSize (Math.Max (cross + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec),
					ResolveSize (Math.Max (total + padding, SuggestedMinimumHeight), heightMeasureSpec));
			else
				SetMeasuredDimension (ResolveSize (Math.Max (total + padding, SuggestedMinimumWidth), widthMeasureSpec),
					ResolveSize (Math.Max (cross + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec));
		}

		/// <summary>
		/// Children sit in order from the start or top edge here; neither the layout's Gravity, a
		/// child's LayoutParams.Gravity nor BaselineAligned moves them, unlike Android's
		/// LinearLayout.
		/// </summary>
		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			var vertical = Orientation == Orientation.Vertical;
			var at = vertical ? PaddingTop : PaddingLeft;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters as MarginLayoutParams;
				if (vertical) {
					at += lp?.TopMargin ?? 0;
					var x = PaddingLeft + (lp?.LeftMargin ?? 0);
					child.Layout (x, at, x + child.MeasuredWidth, at + child.MeasuredHeight);
					at += child.MeasuredHeight + (lp?.BottomMargin ?? 0);
				} else {
					at += lp?.LeftMargin ?? 0;
					var y = PaddingTop + (lp?.TopMargin ?? 0);
					child.Layout (at, y, at + child.MeasuredWidth, y + child.MeasuredHeight);
					at += child.MeasuredWidth + (lp?.RightMargin ?? 0);
				}
			}
		}

		[Register ("android/widget/LinearLayout$LayoutParams", DoNotGenerateAcw = true)]
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height)
				: base (width, height)
			{
			}

			public LayoutParams (int width, int height, float weight)
				: base (width, height)
			{
				Weight = weight;
			}

			public LayoutParams (ViewGroup.LayoutParams p)
				: base (p)
			{
				if (p is LayoutParams linear) {
					Weight = linear.Weight;
					Gravity = linear.Gravity;
				}
			}

			public float Weight { get; set; }

			public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
		}
	}
}
