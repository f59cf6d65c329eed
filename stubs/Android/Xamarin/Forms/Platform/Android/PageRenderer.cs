// Stands in for Xamarin.Forms.Platform.Android.PageRenderer: the renderer of a Page.
using System;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
	public class PageRenderer : VisualElementRenderer<Page>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use PageRenderer(Context) instead.")]
		public PageRenderer ()
			: this (Forms.Context)
		{
		}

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
