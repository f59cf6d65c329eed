// Stands in for Xamarin.Forms.Platform.Android.FormsEditText: the EditText of Entry and Editor renderers.
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsEditText : EditText
	{
		public FormsEditText (Context context)
			: base (context)
		{
		}

		protected FormsEditText (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
