// Stands in for Java.Lang.RuntimeException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Has none of the real cause-taking constructors.
	/// </summary>
	[Register ("java/lang/RuntimeException", DoNotGenerateAcw = true)]
	public class RuntimeException : Exception
	{
		public RuntimeException ()
		{
		}

		public RuntimeException (string message)
			: base (message)
		{
		}

		protected RuntimeException (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
