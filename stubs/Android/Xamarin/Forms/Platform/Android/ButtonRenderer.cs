// Stands in for Xamarin.Forms.Platform.Android.ButtonRenderer: renders a Button with a native Button, kept in step with the element.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ButtonRenderer : NativeControlRenderer<Button, global::Android.Widget.Button>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ButtonRenderer(Context) instead.")]
		public ButtonRenderer ()
			: this (Forms.Context)
		{
		}

		public ButtonRenderer (Context context)
			: base (context)
		{
		}

		protected override global::Android.Widget.Button CreateNativeControl () => new global::Android.Widget.Button (Context);

		private protected override void UpdateNativeControl ()
		{
			Control.Text = Element.Text ?? "";
			Control.Enabled = Element.IsEnabled;
		}
	}
}
