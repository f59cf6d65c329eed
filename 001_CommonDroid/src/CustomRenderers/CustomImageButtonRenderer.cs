/*
 * Applies the tint colour from ImageExtensions to every Xamarin.Forms ImageButton. The tint is set
 * when an element is attached and again when the tint or the image source changes.
 */
using System.ComponentModel;
using Android.Content;
using Common.Droid.Utilities;
using Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ImageButton), typeof(Common.Droid.CustomRenderers.CustomImageButtonRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class CustomImageButtonRenderer : ImageButtonRenderer
	{
		public CustomImageButtonRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<ImageButton> e)
		{
			base.OnElementChanged(e);
			SetTint();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			// A source change produces a new drawable, which must be tinted again.
			if (e.PropertyName == ImageExtensions.TintColorProperty.PropertyName || e.PropertyName == ImageButton.SourceProperty.PropertyName)
			{
				SetTint();
			}
		}

		private void SetTint()
		{
			if (Element == null)
			{
				return;
			}

			// The tint is applied to the renderer's own current drawable. Nothing happens until an
			// image has loaded and a drawable exists.
			Color tintColor = Element.GetTintColor();
			var buttonDrawable = Drawable;
			if (buttonDrawable == null)
			{
				return;
			}
			ImageViewUtilities.SetTintColor(buttonDrawable, tintColor);
		}
	}
}
