// Stands in for Xamarin.Forms.Platform.Android.ImageRenderer: renders a Image with a native FormsImageView, kept in step with the element.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ImageRenderer : NativeControlRenderer<Image, FormsImageView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ImageRenderer(Context) instead.")]
		public ImageRenderer ()
			: this (Forms.Context)
		{
		}

		public ImageRenderer (Context context)
			: base (context)
		{
		}

		protected override FormsImageView CreateNativeControl () => new FormsImageView (Context);

		private protected override void UpdateNativeControl ()
		{
			Control.Visibility = Element.IsVisible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Invisible;
		}
	}
}
