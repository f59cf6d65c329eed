// Stands in for Java.Lang.ReflectiveOperationException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Lacks the real class's constructors that take a cause.
	/// </summary>
	[Register ("java/lang/ReflectiveOperationException", DoNotGenerateAcw = true)]
	public class ReflectiveOperationException : Exception
	{
		public ReflectiveOperationException ()
		{
		}

		public ReflectiveOperationException (string message)
			: base (message)
		{
		}

		protected ReflectiveOperationException (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
