// Stands in for Android.Util.TypedValue of Mono.Android: a resolved resource value and unit conversion.
using Android.Runtime;

namespace Android.Util
{
	[Register ("android/util/TypedValue", DoNotGenerateAcw = true)]
	public class TypedValue : Java.Lang.Object
	{
		public int Data;
		public int ResourceId;
		public int Type;

		public TypedValue ()
		{
		}

		/// <summary>A dimension in the given unit, in pixels of the given display.</summary>
		public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit) {
			case ComplexUnitType.Px: return value;
			case ComplexUnitType.Dip: return value * metrics.Density;
			case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
			case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
			case ComplexUnitType.In: return value * metrics.Xdpi;
			case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
			default: return 0;
			}
		}

		public static int ComplexToDimensionPixelSize (int data, DisplayMetrics metrics) => data;
	}
}
