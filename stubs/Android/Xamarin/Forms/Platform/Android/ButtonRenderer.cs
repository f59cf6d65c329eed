// Stands in for Xamarin.Forms.Platform.Android.ButtonRenderer: renders a Button with a native Button, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ButtonRenderer(Context) instead.")]
		public ButtonRenderer ()
			: this (Forms.Context)
		{
		}

		public ButtonRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override global::Android.Widget.Button CreateNativeControl () => new global::Android.Widget.Button (Context);

		protected override void OnElementChanged (ElementChangedEventArgs<Button> e)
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
			Control.Text = Element.Text ?? "";
			Control.Enabled = Element.IsEnabled;
		}
	}
}
