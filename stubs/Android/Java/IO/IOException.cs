// Stands in for Java.IO.IOException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.IO
{
	[Register ("java/io/IOException", DoNotGenerateAcw = true)]
	public class IOException : Java.Lang.Exception
	{
		public IOException ()
		{
		}

		public IOException (string message)
			: base (message)
		{
		}
	}
}
