// Part of the Xamarin.Forms.Platform.Android stand-in (no such type in Xamarin.Forms): what EditorRenderer and
// EntryRenderer share, a native FormsEditText that shows the input view's text and placeholder.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public abstract class InputViewRenderer<TView> : NativeControlRenderer<TView, FormsEditText> where TView : InputView
	{
		private protected InputViewRenderer (Context context)
			: base (context)
		{
		}

		protected override FormsEditText CreateNativeControl () => new FormsEditText (Context);

		private protected override void UpdateNativeControl ()
		{
			if (Control.Text != (Element.Text ?? ""))
				Control.Text = Element.Text ?? "";
			Control.Hint = Element.Placeholder;
		}
	}
}
