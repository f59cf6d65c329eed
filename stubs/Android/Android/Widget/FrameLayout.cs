// Stands in for Android.Widget.FrameLayout of Mono.Android: children stacked in one frame, each placed by its gravity.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register ("android/widget/FrameLayout", DoNotGenerateAcw = true)]
	public partial class FrameLayout : ViewGroup
	{
		public FrameLayout (Context context)
			: base (context)
		{
		}

		public FrameLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public FrameLayout (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public FrameLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected FrameLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual bool MeasureAllChildren { get; set; }

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int maxW = 0, maxH = 0;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Gone && !MeasureAllChildren)
					continue;
				MeasureChild (child, widthMeasureSpec, heightMeasureSpec);
				maxW = Math.Max (maxW, child.MeasuredWidth);
				maxH = Math.Max (maxH, child.MeasuredHeight);
			}
			SetMeasuredDimension (ResolveSize (Math.Max (maxW + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec),
				ResolveSize (Math.Max (maxH + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec));
		}

		/// <summary>
		/// Child margins are not added to positions here or to sizes in OnMeasure, unlike Android's
		/// FrameLayout, which measures and places each child inside its margins.
		/// </summary>
		protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
			var width = right - left - PaddingLeft - PaddingRight;
			var height = bottom - top - PaddingTop - PaddingBottom;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				var gravity = (child.LayoutParameters as LayoutParams)?.Gravity ?? GravityFlags.NoGravity;
				var x = PaddingLeft + Offset (gravity & GravityFlags.FillHorizontal, GravityFlags.CenterHorizontal, GravityFlags.Right, width, child.MeasuredWidth);
				var y = PaddingTop + Offset (gravity & GravityFlags.FillVertical, GravityFlags.CenterVertical, GravityFlags.Bottom, height, child.MeasuredHeight);
				child.Layout (x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
			}
		}

		/// <summary>
		/// Start and End land in the Left and Right cases with no layout direction applied, so
		/// right-to-left layouts are not mirrored as on Android.
		/// </summary>
		static int Offset (GravityFlags axis, GravityFlags center, GravityFlags end, int room, int size)
		{
			if (axis == center)
				return (room - size) / 2;
			if (axis == end)
				return room - size;
			return 0;
		}

		[Register ("android/widget/FrameLayout$LayoutParams", DoNotGenerateAcw = true)]
		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height)
				: base (width, height)
			{
			}

			public LayoutParams (int width, int height, GravityFlags gravity)
				: base (width, height)
			{
				Gravity = gravity;
			}

			public LayoutParams (ViewGroup.LayoutParams source)
				: base (source)
			{
			}

			public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
		}
	}
}
