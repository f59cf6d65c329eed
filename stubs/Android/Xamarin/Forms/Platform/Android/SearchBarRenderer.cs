// Stands in for Xamarin.Forms.Platform.Android.SearchBarRenderer: renders a SearchBar with a native SearchView, kept in step with the element.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class SearchBarRenderer : NativeControlRenderer<SearchBar, global::Android.Widget.SearchView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use SearchBarRenderer(Context) instead.")]
		public SearchBarRenderer ()
			: this (Forms.Context)
		{
		}

		public SearchBarRenderer (Context context)
			: base (context)
		{
		}

		protected override global::Android.Widget.SearchView CreateNativeControl () => new global::Android.Widget.SearchView (Context);

		private protected override void UpdateNativeControl ()
		{
			Control.SetQuery (Element.Text, false);
			Control.QueryHint = Element.Placeholder;
		}
	}
}
