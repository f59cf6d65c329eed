// Stands in for Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer: the renderer of a TabbedPage.
using System;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
	{
		public TabbedPageRenderer (Context context)
			: base (context)
		{
		}

		protected TabbedPageRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
