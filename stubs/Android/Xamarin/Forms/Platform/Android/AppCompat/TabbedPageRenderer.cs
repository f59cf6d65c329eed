// Stands in for Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer: the renderer of a TabbedPage.
using System;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	/// <summary>
	/// Adds no tab bar or pager, unlike the real renderer.
	/// </summary>
	public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use TabbedPageRenderer(Context) instead.")]
		public TabbedPageRenderer ()
			: this (Forms.Context)
		{
		}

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
