// Stands in for Java.Lang.Runnable of Mono.Android: an action as a java.lang.Runnable.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Runnable", DoNotGenerateAcw = true)]
	public sealed class Runnable : Object, IRunnable
	{
		readonly Action handler;

		public Runnable (Action handler)
		{
			this.handler = handler ?? throw new ArgumentNullException (nameof (handler));
		}

		public void Run () => handler ();
	}
}
