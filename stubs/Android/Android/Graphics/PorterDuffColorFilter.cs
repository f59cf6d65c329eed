// Stands in for Android.Graphics.PorterDuffColorFilter of Mono.Android.
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/PorterDuffColorFilter", DoNotGenerateAcw = true)]
	public class PorterDuffColorFilter : ColorFilter
	{
		public PorterDuffColorFilter (Color color, PorterDuff.Mode mode)
		{
			Color = color;
			Mode = mode;
		}

		public Color Color { get; }
		public PorterDuff.Mode Mode { get; }
	}
}
