// Stands in for Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer: the renderer of a NavigationPage; the
// page that comes on top (pushed or popped to) gets its renderers. As on Android, the navigation page appears when the
// view is attached to the window while shown (not in a hidden tab) and disappears when it is detached; while the view
// is on screen, the page that goes off the top disappears and the one that comes on top appears.
using System;
using System.ComponentModel;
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

		Page current;

		protected override void OnElementChanged (ElementChangedEventArgs<NavigationPage> e)
		{
			current = e.NewElement?.CurrentPage;
			base.OnElementChanged (e);
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName && Element?.CurrentPage != null) {
				var previous = current;
				current = Element.CurrentPage;
				Platform.CreateRenderers (current, Context);
				if (IsAttachedToWindow && IsShown) {
					((IPageController) previous)?.SendDisappearing ();
					((IPageController) current).SendAppearing ();
				}
			}
			base.OnElementPropertyChanged (sender, e);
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
