// Stands in for Xamarin.Forms.Platform.Android.LabelRenderer: renders a Label with a native TextView, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use LabelRenderer(Context) instead.")]
		public LabelRenderer ()
			: this (Forms.Context)
		{
		}

		public LabelRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override global::Android.Widget.TextView CreateNativeControl () => new global::Android.Widget.TextView (Context);

		protected override void OnElementChanged (ElementChangedEventArgs<Label> e)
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
		}
	}
}
