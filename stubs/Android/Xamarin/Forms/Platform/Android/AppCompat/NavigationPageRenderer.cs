// Stands in for Xamarin.Forms.Platform.Android.AppCompat.NavigationPageRenderer: the renderer of a NavigationPage; the
// page that comes on top (pushed or popped to) gets its renderers.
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

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName && Element?.CurrentPage != null)
				Platform.CreateRenderers (Element.CurrentPage, Context);
			base.OnElementPropertyChanged (sender, e);
		}
	}
}
