// Stands in for Xamarin.Forms.Platform.Android.EntryRenderer: renders a Entry with a native FormsEditText (InputViewRenderer).
using System;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class EntryRenderer : InputViewRenderer<Entry>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use EntryRenderer(Context) instead.")]
		public EntryRenderer ()
			: this (Forms.Context)
		{
		}

		public EntryRenderer (Context context)
			: base (context)
		{
		}
	}
}
