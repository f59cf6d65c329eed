// Stands in for Android.Widget.AdapterView of Mono.Android: a view whose children come from an adapter.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register ("android/widget/AdapterView", DoNotGenerateAcw = true)]
	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView (Context context)
			: base (context)
		{
		}

		protected AdapterView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected AdapterView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
