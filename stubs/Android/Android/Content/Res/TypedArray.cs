// Stands in for Android.Content.Res.TypedArray of Mono.Android: resolved attribute values; none is set here, so
// each read gives the default passed in.
using Android.Runtime;

namespace Android.Content.Res
{
	[Register ("android/content/res/TypedArray", DoNotGenerateAcw = true)]
	public class TypedArray : Java.Lang.Object
	{
		internal TypedArray (int length)
		{
			Length = length;
		}

		public int Length { get; }
		public bool HasValue (int index) => false;
		public float GetDimension (int index, float defValue) => defValue;
		public int GetDimensionPixelSize (int index, int defValue) => defValue;
		public int GetColor (int index, int defValue) => defValue;
		public bool GetBoolean (int index, bool defValue) => defValue;
		public int GetInt (int index, int defValue) => defValue;
		public string GetString (int index) => null;
		public void Recycle ()
		{
		}
	}
}
