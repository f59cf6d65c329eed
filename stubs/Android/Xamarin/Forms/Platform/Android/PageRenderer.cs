// Stands in for Xamarin.Forms.Platform.Android.PageRenderer: the renderer of a Page.
using System;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
	public class PageRenderer : VisualElementRenderer<Page>
	{
		public PageRenderer (Context context)
			: base (context)
		{
		}

		protected PageRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
