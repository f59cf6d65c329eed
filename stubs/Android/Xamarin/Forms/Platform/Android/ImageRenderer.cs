// Stands in for Xamarin.Forms.Platform.Android.ImageRenderer: renders a Image with a native FormsImageView, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ImageRenderer : ViewRenderer<Image, FormsImageView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ImageRenderer(Context) instead.")]
		public ImageRenderer ()
			: this (Forms.Context)
		{
		}

		public ImageRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override FormsImageView CreateNativeControl () => new FormsImageView (Context);

		protected override void OnElementChanged (ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged (e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl (CreateNativeControl ());
			Update ();
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			if (Control != null)
				Update ();
		}

		void Update ()
		{
			Control.Visibility = Element.IsVisible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Invisible;
		}
	}
}
