// Stands in for Xamarin.Forms.Platform.Android.ListViewRenderer: renders a ListView with a native ListView, kept in step with the element.
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ListViewRenderer : NativeControlRenderer<ListView, global::Android.Widget.ListView>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ListViewRenderer(Context) instead.")]
		public ListViewRenderer ()
			: this (Forms.Context)
		{
		}

		public ListViewRenderer (Context context)
			: base (context)
		{
		}

		protected override global::Android.Widget.ListView CreateNativeControl () => new global::Android.Widget.ListView (Context);

		private protected override void UpdateNativeControl ()
		{
			Control.VerticalScrollBarEnabled = Element.VerticalScrollBarVisibility != ScrollBarVisibility.Never;
		}
	}
}
