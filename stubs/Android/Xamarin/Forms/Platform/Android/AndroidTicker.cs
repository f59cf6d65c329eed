// Part of the Xamarin.Forms.Platform.Android stand-in: the animation ticker, signalling about 60 times a second on the
// main looper while animations run.
using System;
using System.Diagnostics;
using System.Threading;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	internal sealed class AndroidTicker : Ticker
	{
		readonly Handler handler = new Handler (Looper.MainLooper);
		readonly Stopwatch clock = Stopwatch.StartNew ();
		Timer timer;

		protected override void EnableTimer ()
		{
			timer?.Dispose ();
			timer = new Timer (_ => handler.Post (() => SendSignals (clock.ElapsedMilliseconds)), null, 0, 16);
		}

		protected override void DisableTimer ()
		{
			timer?.Dispose ();
			timer = null;
		}
	}
}
