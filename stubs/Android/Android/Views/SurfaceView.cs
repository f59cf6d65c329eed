// Stands in for Android.Views.SurfaceView of Mono.Android: a view with its own surface. No window composes surfaces
// on this machine, so none is ever made: the holder's Surface stays null and no callback is told of one.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	[Register ("android/view/SurfaceView", DoNotGenerateAcw = true)]
	public class SurfaceView : View
	{
		readonly SurfaceHolder holder = new SurfaceHolder ();

		public SurfaceView (Context context)
			: base (context)
		{
		}

		public SurfaceView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public SurfaceView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public SurfaceView (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected SurfaceView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public ISurfaceHolder Holder => holder;

		public SurfaceControl SurfaceControl => null;

		public void SetZOrderMediaOverlay (bool isMediaOverlay) => ZOrderMediaOverlay = isMediaOverlay;

		public void SetZOrderOnTop (bool onTop) => ZOrderOnTop = onTop;

		public bool ZOrderMediaOverlay { get; private set; }

		public bool ZOrderOnTop { get; private set; }

		sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
		{
			readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback> ();

			public Surface Surface => null;

			public void AddCallback (ISurfaceHolderCallback callback) => callbacks.Add (callback);

			public void RemoveCallback (ISurfaceHolderCallback callback) => callbacks.Remove (callback);

			public void SetFixedSize (int width, int height)
			{
			}
		}
	}
}
