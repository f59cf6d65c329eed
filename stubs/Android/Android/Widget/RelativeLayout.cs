// Stands in for Android.Widget.RelativeLayout of Mono.Android: children placed by rules relative to the parent.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register ("android/widget/RelativeLayout", DoNotGenerateAcw = true)]
	public partial class RelativeLayout : ViewGroup
	{
		public RelativeLayout (Context context)
			: base (context)
		{
		}

		public RelativeLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public RelativeLayout (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public RelativeLayout (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected RelativeLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Gravity is stored but never used for placement in this stub, unlike Android, which moves
		/// the children by it.
		/// </summary>
		public virtual GravityFlags Gravity { get; set; } = GravityFlags.Start | GravityFlags.Top;

		public virtual void SetGravity (GravityFlags gravity) => Gravity = gravity;

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int maxW = 0, maxH = 0;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				MeasureChild (child, widthMeasureSpec, heightMeasureSpec);
				maxW = Math.Max (maxW, child.MeasuredWidth);
				maxH = Math.Max (maxH, child.MeasuredHeight);
			}
			SetMeasuredDimension (ResolveSize (Math.Max (maxW + PaddingLeft + PaddingRight, SuggestedMinimumWidth), widthMeasureSpec),
				ResolveSize (Math.Max (maxH + PaddingTop + PaddingBottom, SuggestedMinimumHeight), heightMeasureSpec));
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			var width = r - l;
			var height = b - t;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters as LayoutParams;
				var x = PaddingLeft;
				var y = PaddingTop;
				// Only parent alignment and centring rules move a child here; rules naming a
				// sibling, such as Below or RightOf, and the child's margins are ignored, whereas
				// Android places children by all of them.
				if (lp != null) {
					if (lp.Has (LayoutRules.AlignParentRight) || lp.Has (LayoutRules.AlignParentEnd))
						x = width - PaddingRight - child.MeasuredWidth;
					if (lp.Has (LayoutRules.AlignParentBottom))
						y = height - PaddingBottom - child.MeasuredHeight;
					if (lp.Has (LayoutRules.CenterHorizontal) || lp.Has (LayoutRules.CenterInParent))
						x = (width - child.MeasuredWidth) / 2;
					if (lp.Has (LayoutRules.CenterVertical) || lp.Has (LayoutRules.CenterInParent))
						y = (height - child.MeasuredHeight) / 2;
				}
				child.Layout (x, y, x + child.MeasuredWidth, y + child.MeasuredHeight);
			}
		}

		[Register ("android/widget/RelativeLayout$LayoutParams", DoNotGenerateAcw = true)]
		public new class LayoutParams : MarginLayoutParams
		{
			readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int> ();

			public LayoutParams (int width, int height)
				: base (width, height)
			{
			}

			public LayoutParams (ViewGroup.LayoutParams source)
				: base (source)
			{
			}

			public void AddRule (LayoutRules verb) => rules [verb] = -1;

			public void AddRule (LayoutRules verb, int subject) => rules [verb] = subject;

			public void RemoveRule (LayoutRules verb) => rules.Remove (verb);

			internal bool Has (LayoutRules verb) => rules.ContainsKey (verb);
		}
	}
}
