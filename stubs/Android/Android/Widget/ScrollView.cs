// Stands in for Android.Widget.ScrollView of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/ScrollView", DoNotGenerateAcw = true)]
	public partial class ScrollView : FrameLayout
	{
		public ScrollView (Context context)
			: base (context)
		{
		}

		public ScrollView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public ScrollView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public ScrollView (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected ScrollView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual bool FillViewport { get; set; }

		public int ScrollY { get; private set; }

		public void ScrollTo (int x, int y) => ScrollY = Math.Max (0, y);

		public void SmoothScrollTo (int x, int y) => ScrollTo (x, y);

		/// <summary>
		/// Does not scroll here and always returns true, whereas Android's FullScroll scrolls to
		/// the top or bottom.
		/// </summary>
		public bool FullScroll (int direction) => true;
	}
}
