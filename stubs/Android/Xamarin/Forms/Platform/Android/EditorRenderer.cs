// Stands in for Xamarin.Forms.Platform.Android.EditorRenderer: renders a Editor with a native FormsEditText (InputViewRenderer).
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class EditorRenderer : InputViewRenderer<Editor>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use EditorRenderer(Context) instead.")]
		public EditorRenderer ()
			: this (Forms.Context)
		{
		}

		public EditorRenderer (Context context)
			: base (context)
		{
		}
	}
}
