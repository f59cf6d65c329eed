// Stands in for Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer: the renderer of a NavigationPage.
using System;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use NavigationPageRenderer(Context) instead.")]
		public NavigationPageRenderer ()
			: this (Forms.Context)
		{
		}

		public NavigationPageRenderer (Context context)
			: base (context)
		{
		}

		protected NavigationPageRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
