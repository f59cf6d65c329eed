// Stands in for Java.Nio.BufferOverflowException of Mono.Android.
using Android.Runtime;

namespace Java.Nio
{
	[Register ("java/nio/BufferOverflowException", DoNotGenerateAcw = true)]
	public class BufferOverflowException : Java.Lang.RuntimeException
	{
		public BufferOverflowException ()
		{
		}
	}
}
