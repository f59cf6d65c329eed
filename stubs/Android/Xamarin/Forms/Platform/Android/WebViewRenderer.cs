// Stands in for Xamarin.Forms.Platform.Android.WebViewRenderer: renders a WebView with a native WebView, kept in step with the element.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class WebViewRenderer : NativeControlRenderer<WebView, global::Android.Webkit.WebView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use WebViewRenderer(Context) instead.")]
		public WebViewRenderer ()
			: this (Forms.Context)
		{
		}

		public WebViewRenderer (Context context)
			: base (context)
		{
		}

		protected override global::Android.Webkit.WebView CreateNativeControl () => new global::Android.Webkit.WebView (Context);

		private protected override void UpdateNativeControl ()
		{
			if (Element.Source is UrlWebViewSource url && Control.Url != url.Url)
				Control.LoadUrl (url.Url);
		}
	}
}
