// Stands in for Android.Webkit.WebViewClient of Mono.Android.
using Android.Graphics;
using Android.Runtime;

namespace Android.Webkit
{
	[Register ("android/webkit/WebViewClient", DoNotGenerateAcw = true)]
	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageStarted (WebView view, string url, Bitmap favicon)
		{
		}

		public virtual void OnPageFinished (WebView view, string url)
		{
		}

		public virtual bool ShouldOverrideUrlLoading (WebView view, string url) => false;
	}
}
