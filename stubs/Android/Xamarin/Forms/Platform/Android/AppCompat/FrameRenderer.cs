// Stands in for Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer: the renderer of a Frame.
using System;
using Android.Content;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android.AppCompat
{
	public class FrameRenderer : VisualElementRenderer<Frame>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use FrameRenderer(Context) instead.")]
		public FrameRenderer ()
			: this (Forms.Context)
		{
		}

		public FrameRenderer (Context context)
			: base (context)
		{
		}

		protected FrameRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
