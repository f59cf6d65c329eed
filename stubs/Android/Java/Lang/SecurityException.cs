// Stands in for Java.Lang.SecurityException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Lacks the real cause-taking constructors.
	/// </summary>
	[Register ("java/lang/SecurityException", DoNotGenerateAcw = true)]
	public class SecurityException : RuntimeException
	{
		public SecurityException ()
		{
		}

		public SecurityException (string message)
			: base (message)
		{
		}
	}
}
