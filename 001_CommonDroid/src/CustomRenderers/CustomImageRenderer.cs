/*
 * Adds two attached behaviours to every Xamarin.Forms Image: a tint colour and an on/off rotation
 * animation. Both are applied when an element is attached. Afterwards, a tint or source change
 * reapplies the tint, and a change to the rotate flag starts or cancels the animation.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Common.Droid.Utilities;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Image), typeof(Common.Droid.CustomRenderers.CustomImageRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class CustomImageRenderer : ImageRenderer
	{
		Android.Views.Animations.Animation rotationAnimation;

		public CustomImageRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged(e);
			SetTint(); 
			SetRotate();
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			if(e.PropertyName == ImageExtensions.TintColorProperty.PropertyName
				|| e.PropertyName == Image.SourceProperty.PropertyName)
			{
				SetTint();
			}
			else if(e.PropertyName == ImageExtensions.RotateProperty.PropertyName)
			{
				SetRotate();
			}
		}

		private void SetTint()
		{
			// Before the native ImageView or the element exists there is nothing to tint.
			if(Control == null || Element == null)
			{
				return;
			}

			Color tintColor = Element.GetTintColor();
			var imageDrawable = Control.Drawable;
			if (imageDrawable == null)
			{
				return;
			}
			ImageViewUtilities.SetTintColor(imageDrawable, tintColor);
		}

		private void SetRotate()
		{
			if (Control == null || Element == null)
			{
				return;
			}

			var rotate = Element.GetRotate();
			if(rotate)
			{
				// Each time the flag is true, a new animation is loaded from the image_rotate
				// resource and replaces the stored one. Only that latest animation can be
				// cancelled later.
				rotationAnimation = AnimationUtils.LoadAnimation(Context, Resource.Layout.image_rotate);
				Control.StartAnimation(rotationAnimation);
			}
			else
			{
				// The null check covers the case where rotation was switched off before it was
				// ever started.
				rotationAnimation?.Cancel();
			}
		}
	}
}
