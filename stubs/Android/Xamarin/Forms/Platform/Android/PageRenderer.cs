// Stands in for Xamarin.Forms.Platform.Android.PageRenderer: the renderer of a Page. As on Android, the page appears
// when its view is attached to the window while shown, and disappears when the view is detached.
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

		protected override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();
			if (IsShown)
				((IPageController) Element)?.SendAppearing ();
		}

		protected override void OnDetachedFromWindow ()
		{
			base.OnDetachedFromWindow ();
			((IPageController) Element)?.SendDisappearing ();
		}
	}
}
