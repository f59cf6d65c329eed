// Stands in for AndroidX.CardView.Widget.CardView (Xamarin.AndroidX.CardView): a frame with rounded corners and a shadow.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace AndroidX.CardView.Widget
{
	[Register ("androidx/cardview/widget/CardView", DoNotGenerateAcw = true)]
	public class CardView : Android.Widget.FrameLayout
	{
		public CardView (Context context)
			: base (context)
		{
		}

		public CardView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected CardView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual float Radius { get; set; }
		public virtual float CardElevation { get; set; }
		public virtual bool UseCompatPadding { get; set; }
		public virtual bool PreventCornerOverlap { get; set; } = true;

		/// <summary>
		/// Replaces the whole background here, whereas CardView tints its rounded background and
		/// keeps the corners.
		/// </summary>
		public virtual void SetCardBackgroundColor (Android.Graphics.Color color) => SetBackgroundColor (color);
	}
}
