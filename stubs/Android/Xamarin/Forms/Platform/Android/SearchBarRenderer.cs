// Stands in for Xamarin.Forms.Platform.Android.SearchBarRenderer: renders a SearchBar with a native SearchView, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class SearchBarRenderer : ViewRenderer<SearchBar, global::Android.Widget.SearchView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use SearchBarRenderer(Context) instead.")]
		public SearchBarRenderer ()
			: this (Forms.Context)
		{
		}

		public SearchBarRenderer (Context context)
			: base (context)
		{
			AutoPackage = false;
		}

		protected override global::Android.Widget.SearchView CreateNativeControl () => new global::Android.Widget.SearchView (Context);

		protected override void OnElementChanged (ElementChangedEventArgs<SearchBar> e)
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
			Control.SetQuery (Element.Text, false);
			Control.QueryHint = Element.Placeholder;
		}
	}
}
