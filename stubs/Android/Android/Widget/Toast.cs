// Stands in for Android.Widget.Toast of Mono.Android: a short message, written to the output of this process.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Widget
{
	[Register ("android/widget/Toast", DoNotGenerateAcw = true)]
	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast (string text, ToastLength duration)
		{
			this.text = text;
			Duration = duration;
		}

		public ToastLength Duration { get; set; }

		public static Toast MakeText (Context context, string text, ToastLength duration) => new Toast (text, duration);

		public void Show () => Console.WriteLine ("Toast: " + text);
	}
}
