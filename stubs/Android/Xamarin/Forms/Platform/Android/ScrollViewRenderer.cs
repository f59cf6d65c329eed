// Stands in for Xamarin.Forms.Platform.Android.ScrollViewRenderer: the renderer of a ScrollView.
using System;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
	public class ScrollViewRenderer : VisualElementRenderer<ScrollView>
	{
		public ScrollViewRenderer (Context context)
			: base (context)
		{
		}

		protected ScrollViewRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
