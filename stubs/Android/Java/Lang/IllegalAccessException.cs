// Stands in for Java.Lang.IllegalAccessException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/IllegalAccessException", DoNotGenerateAcw = true)]
	public class IllegalAccessException : ReflectiveOperationException
	{
		public IllegalAccessException ()
		{
		}

		public IllegalAccessException (string message)
			: base (message)
		{
		}

		protected IllegalAccessException (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
