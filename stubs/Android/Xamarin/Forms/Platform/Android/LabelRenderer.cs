// Stands in for Xamarin.Forms.Platform.Android.LabelRenderer: renders a Label with a native TextView, kept in step with the element.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class LabelRenderer : NativeControlRenderer<Label, global::Android.Widget.TextView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use LabelRenderer(Context) instead.")]
		public LabelRenderer ()
			: this (Forms.Context)
		{
		}

		public LabelRenderer (Context context)
			: base (context)
		{
		}

		protected override global::Android.Widget.TextView CreateNativeControl () => new global::Android.Widget.TextView (Context);

		private protected override void UpdateNativeControl ()
		{
			Control.Text = Element.Text ?? "";
		}
	}
}
