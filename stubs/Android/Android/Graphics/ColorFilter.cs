// Stands in for Android.Graphics.ColorFilter of Mono.Android.
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/ColorFilter", DoNotGenerateAcw = true)]
	public class ColorFilter : Java.Lang.Object
	{
	}
}
