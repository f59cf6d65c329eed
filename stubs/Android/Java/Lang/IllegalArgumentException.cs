// Stands in for Java.Lang.IllegalArgumentException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/IllegalArgumentException", DoNotGenerateAcw = true)]
	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException ()
		{
		}

		public IllegalArgumentException (string message)
			: base (message)
		{
		}

		protected IllegalArgumentException (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
