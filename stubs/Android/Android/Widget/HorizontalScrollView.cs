// Stands in for Android.Widget.HorizontalScrollView of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/HorizontalScrollView", DoNotGenerateAcw = true)]
	public partial class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView (Context context)
			: base (context)
		{
		}

		public HorizontalScrollView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public HorizontalScrollView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public HorizontalScrollView (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected HorizontalScrollView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public int ScrollX { get; private set; }

		/// <summary>
		/// Clamped only at 0 here; Android also caps x at the child's width less the view's width.
		/// </summary>
		public void ScrollTo (int x, int y) => ScrollX = Math.Max (0, x);

		public void SmoothScrollTo (int x, int y) => ScrollTo (x, y);

		public virtual bool HorizontalScrollBarEnabled { get; set; } = true;
	}
}
