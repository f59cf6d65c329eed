// Stands in for Java.Lang.ClassNotFoundException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/ClassNotFoundException", DoNotGenerateAcw = true)]
	public class ClassNotFoundException : ReflectiveOperationException
	{
		public ClassNotFoundException ()
		{
		}

		public ClassNotFoundException (string message)
			: base (message)
		{
		}

		protected ClassNotFoundException (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
