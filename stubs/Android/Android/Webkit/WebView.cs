// Stands in for Android.Webkit.WebView of Mono.Android: keeps the page asked for and tells its client; no page is
// fetched or shown on this machine.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Webkit
{
	[Register ("android/webkit/WebView", DoNotGenerateAcw = true)]
	public class WebView : Android.Widget.FrameLayout
	{
		public WebView (Context context)
			: base (context)
		{
		}

		public WebView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected WebView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public string Url { get; private set; }

		public WebSettings Settings { get; } = new WebSettings ();

		WebViewClient client;

		public void SetWebViewClient (WebViewClient client) => this.client = client;

		public void LoadUrl (string url)
		{
			Url = url;
			client?.OnPageStarted (this, url, null);
			client?.OnPageFinished (this, url);
		}

		public void EvaluateJavascript (string script, IValueCallback resultCallback) => resultCallback?.OnReceiveValue (null);

		public void StopLoading ()
		{
		}
	}
}
