// Stands in for Android.Graphics.Drawables.BitmapDrawable of Mono.Android.
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
	[Register ("android/graphics/drawable/BitmapDrawable", DoNotGenerateAcw = true)]
	public class BitmapDrawable : Drawable
	{
		/// <summary>
		/// res is ignored, so sizes are never scaled for density as Android's are.
		/// </summary>
		public BitmapDrawable (Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
		public override int IntrinsicWidth => Bitmap?.Width ?? -1;
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;

		public override void Draw (Canvas canvas)
		{
		}
	}
}
