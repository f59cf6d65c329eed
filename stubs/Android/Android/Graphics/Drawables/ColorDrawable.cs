// Stands in for Android.Graphics.Drawables.ColorDrawable of Mono.Android.
using Android.Runtime;

namespace Android.Graphics.Drawables
{
	[Register ("android/graphics/drawable/ColorDrawable", DoNotGenerateAcw = true)]
	public class ColorDrawable : Drawable
	{
		public ColorDrawable ()
		{
		}

		public ColorDrawable (Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }

		/// <summary>
		/// Draws nothing in this stub; Android fills the bounds with the color.
		/// </summary>
		public override void Draw (Canvas canvas)
		{
		}
	}
}
