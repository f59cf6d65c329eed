// Stands in for Java.IO.FileNotFoundException of Mono.Android.
using System;
using Android.Runtime;

namespace Java.IO
{
	[Register ("java/io/FileNotFoundException", DoNotGenerateAcw = true)]
	public class FileNotFoundException : IOException
	{
		public FileNotFoundException (string message)
			: base (message)
		{
		}
	}
}
