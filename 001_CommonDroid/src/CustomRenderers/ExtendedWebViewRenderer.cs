/*
 * Connects ExtendedWebView to the native Android WebView. Script text raised through the element's
 * OnExecuteJavascript event is evaluated in the WebView. The renderer itself is the
 * IValueCallback, so each result returns to OnReceiveValue and is passed to the element's
 * OnJavascriptResultReceived. EmbeddedWebViewClient turns on JavaScript for a view and, after each
 * page finishes loading, evaluates a script that returns the page's HTML.
 */
using Android.Content;
using Android.Webkit;
using Common.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Graphics.ColorSpace;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.ExtendedWebView), typeof(Common.Droid.CustomRenderers.ExtendedWebViewRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class ExtendedWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer, IValueCallback
	{
		EmbeddedWebViewClient webClient;
		bool isDisposed;
		ExtendedWebView currentElement;
		public ExtendedWebViewRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
			{
				Detach();
			}

			// Detach runs before subscribing, so the handler is not added twice to the same
			// element.
			if (e.NewElement != null)
			{
				Detach();
				currentElement = e.NewElement as ExtendedWebView;
				currentElement.OnExecuteJavascript += ExecuteJavascript;
			}
		}

		void ExecuteJavascript(object sender, string javascript)
        {
			Control.EvaluateJavascript(javascript, this);
        }

		/// <summary>
		/// Receives the result of every script evaluated with this renderer as callback and
		/// forwards it to the element as a string.
		/// </summary>
		public void OnReceiveValue(Java.Lang.Object value)
		{
			(Element as ExtendedWebView).OnJavascriptResultReceived((string)value);
		}

		protected override void Dispose(bool disposing)
		{
			// The flag makes repeated disposal a no-op. The element event is unhooked only on
			// explicit disposal.
			if (isDisposed)
			{
				return;
			}

			isDisposed = true;

			if (disposing)
			{
				Detach();
			}

			base.Dispose(disposing);
		}

		void Detach()
		{
			if (currentElement != null)
			{
				currentElement.OnExecuteJavascript -= ExecuteJavascript;
			}
		}
	}

    public class EmbeddedWebViewClient : WebViewClient, IValueCallback
    {
        public EmbeddedWebViewClient(Android.Webkit.WebView view)
        {
            // Enables JavaScript on the given view as soon as the client is created.
            view.Settings.JavaScriptEnabled = true;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);

            // The script result is delivered to this client's OnReceiveValue.
            view.EvaluateJavascript("(function() { return ('<html>'+document.getElementsByTagName('html')[0].innerHTML+'</html>'); })();", this);
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
        }
    }
}
