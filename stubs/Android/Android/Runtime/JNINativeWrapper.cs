// Stands in for Android.Runtime.JNINativeWrapper of Mono.Android: wraps a marshal method for Java to call. No Java
// calls in here, so the delegate is handed back as it is.
using System;

namespace Android.Runtime
{
	public static class JNINativeWrapper
	{
		public static Delegate CreateDelegate (Delegate dlg)
		{
			if (dlg == null)
				throw new ArgumentNullException (nameof (dlg));
			return dlg;
		}
	}
}
