// Stands in for Android.Webkit.WebSettings of Mono.Android.
using Android.Runtime;

namespace Android.Webkit
{
	[Register ("android/webkit/WebSettings", DoNotGenerateAcw = true)]
	public class WebSettings : Java.Lang.Object
	{
		public virtual bool JavaScriptEnabled { get; set; }
		public virtual bool DomStorageEnabled { get; set; }
		public virtual bool AllowFileAccess { get; set; } = true;
		public virtual bool BuiltInZoomControls { get; set; }
		public virtual bool DisplayZoomControls { get; set; } = true;
		public virtual bool LoadWithOverviewMode { get; set; }
		public virtual bool UseWideViewPort { get; set; }
	}
}
