// Stands in for Xamarin.Forms.Platform.Android.EditorRenderer: renders a Editor with a native FormsEditText, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use EditorRenderer(Context) instead.")]
		public EditorRenderer ()
			: this (Forms.Context)
		{
		}

		public EditorRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override FormsEditText CreateNativeControl () => new FormsEditText (Context);

		protected override void OnElementChanged (ElementChangedEventArgs<Editor> e)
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
			if (Control.Text != (Element.Text ?? ""))
				Control.Text = Element.Text ?? "";
			Control.Hint = Element.Placeholder;
		}
	}
}
