// Stands in for Xamarin.Forms.Platform.Android.FormsViewGroup: the view group renderers derive from.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>
	/// Unlike Xamarin.Forms' FormsViewGroup, this stub has no MeasureAndLayout, SendBatchUpdate or
	/// SetClipToBounds.
	/// </summary>
	public class FormsViewGroup : ViewGroup
	{
		public FormsViewGroup (Context context)
			: base (context)
		{
		}

		public FormsViewGroup (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected FormsViewGroup (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public bool InputTransparent { get; set; }

		public override bool OnInterceptTouchEvent (MotionEvent ev) => InputTransparent || base.OnInterceptTouchEvent (ev);

		public override bool OnTouchEvent (MotionEvent e) => !InputTransparent && base.OnTouchEvent (e);
	}
}
