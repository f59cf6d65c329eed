// Stands in for Xamarin.Forms.Platform.Android.WebViewRenderer: renders a WebView with a native WebView, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use WebViewRenderer(Context) instead.")]
		public WebViewRenderer ()
			: this (Forms.Context)
		{
		}

		public WebViewRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override global::Android.Webkit.WebView CreateNativeControl () => new global::Android.Webkit.WebView (Context);

		protected override void OnElementChanged (ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged (e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl (CreateNativeControl ());
			Update ();
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			if (Control != null)
				Update ();
		}

		void Update ()
		{
			if (Element.Source is UrlWebViewSource url && Control.Url != url.Url)
				Control.LoadUrl (url.Url);
		}
	}
}
