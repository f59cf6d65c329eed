// Stands in for Xamarin.Forms.Platform.Android.DefaultRenderer: the renderer of a view that has none registered (a
// layout or a plain view); it makes the renderers of the views below it.
using System;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
	public class DefaultRenderer : VisualElementRenderer<View>
	{
		public DefaultRenderer (Context context)
			: base (context)
		{
		}

		protected DefaultRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
