// Stands in for Xamarin.Forms.Platform.Android.EntryRenderer: renders a Entry with a native FormsEditText, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use EntryRenderer(Context) instead.")]
		public EntryRenderer ()
			: this (Forms.Context)
		{
		}

		public EntryRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override FormsEditText CreateNativeControl () => new FormsEditText (Context);

		protected override void OnElementChanged (ElementChangedEventArgs<Entry> e)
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
