// Stands in for Xamarin.Forms.Platform.Android.ImageButtonRenderer: the renderer of a ImageButton.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
	public class ImageButtonRenderer : VisualElementRenderer<ImageButton>
	{
		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ImageButtonRenderer(Context) instead.")]
		public ImageButtonRenderer ()
			: this (Forms.Context)
		{
		}

		public ImageButtonRenderer (Context context)
			: base (context)
		{
		}

		protected ImageButtonRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>The image the button shows (the AppCompatImageButton's drawable).</summary>
		public Drawable Drawable { get; private set; }

		public void SetImageDrawable (Drawable drawable) => Drawable = drawable;
	}
}
