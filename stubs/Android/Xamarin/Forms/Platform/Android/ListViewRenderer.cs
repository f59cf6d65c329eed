// Stands in for Xamarin.Forms.Platform.Android.ListViewRenderer: renders a ListView with a native ListView, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ListViewRenderer(Context) instead.")]
		public ListViewRenderer ()
			: this (Forms.Context)
		{
		}

		public ListViewRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override global::Android.Widget.ListView CreateNativeControl () => new global::Android.Widget.ListView (Context);

		protected override void OnElementChanged (ElementChangedEventArgs<ListView> e)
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
			Control.VerticalScrollBarEnabled = Element.VerticalScrollBarVisibility != ScrollBarVisibility.Never;
		}
	}
}
