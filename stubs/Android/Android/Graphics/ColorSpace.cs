// Stands in for Android.Graphics.ColorSpace of Mono.Android (imported by the Droid code).
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/ColorSpace", DoNotGenerateAcw = true)]
	public abstract class ColorSpace : Java.Lang.Object
	{
	}
}
