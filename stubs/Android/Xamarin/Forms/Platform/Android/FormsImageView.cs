// Stands in for Xamarin.Forms.Platform.Android.FormsImageView: the ImageView of the Image renderer.
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsImageView : ImageView
	{
		public FormsImageView (Context context)
			: base (context)
		{
		}

		protected FormsImageView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
