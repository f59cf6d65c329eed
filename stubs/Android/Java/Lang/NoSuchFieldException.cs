// Stands in for Java.Lang.NoSuchFieldException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/NoSuchFieldException", DoNotGenerateAcw = true)]
	public class NoSuchFieldException : ReflectiveOperationException
	{
		public NoSuchFieldException ()
		{
		}

		public NoSuchFieldException (string message)
			: base (message)
		{
		}

		protected NoSuchFieldException (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
