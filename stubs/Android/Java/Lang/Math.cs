// Stands in for Java.Lang.Math of Mono.Android.
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Math", DoNotGenerateAcw = true)]
	public sealed class Math : Object
	{
		public static double Floor (double d) => System.Math.Floor (d);
		public static double Ceil (double d) => System.Math.Ceiling (d);
		public static long Round (double d) => (long) System.Math.Floor (d + 0.5);
		public static int Round (float f) => (int) System.Math.Floor (f + 0.5f);
		public static double Sqrt (double a) => System.Math.Sqrt (a);
	}
}
