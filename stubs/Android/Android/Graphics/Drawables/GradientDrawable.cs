// Stands in for Android.Graphics.Drawables.GradientDrawable of Mono.Android: a shape with fill, stroke and corners.
using Android.Runtime;

namespace Android.Graphics.Drawables
{
	[Register ("android/graphics/drawable/GradientDrawable", DoNotGenerateAcw = true)]
	public class GradientDrawable : Drawable
	{
		public GradientDrawable ()
		{
		}

		public ShapeType Shape { get; private set; }
		public Color FillColor { get; private set; }
		public int StrokeWidth { get; private set; }
		public Color StrokeColor { get; private set; }
		public float CornerRadius { get; private set; }
		public float [] CornerRadii { get; private set; }

		public void SetShape (ShapeType shape) => Shape = shape;
		public void SetColor (int argb) => FillColor = new Color (argb);
		public void SetColor (Color color) => FillColor = color;
		/// <summary>
		/// This leaves CornerRadii set, where Android's setCornerRadius drops the per-corner radii
		/// and turns a negative radius into 0.
		/// </summary>
		public void SetCornerRadius (float radius) => CornerRadius = radius;
		public void SetCornerRadii (float [] radii) => CornerRadii = radii;

		public void SetStroke (int width, Color color)
		{
			StrokeWidth = width;
			StrokeColor = color;
		}

		public override void Draw (Canvas canvas)
		{
		}
	}
}
