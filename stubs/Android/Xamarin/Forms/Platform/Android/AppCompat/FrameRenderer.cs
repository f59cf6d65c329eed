// Stands in for Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer: the renderer of a Frame. The real one is
// itself the CardView it draws (Control => this); here the card is a separate CardView the renderer holds.
using System;
using Android.Content;
using Android.Runtime;
using AndroidX.CardView.Widget;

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

		CardView control;

		/// <summary>The native card the frame is drawn as.</summary>
		protected CardView Control => control ??= new CardView (Context);
	}
}
