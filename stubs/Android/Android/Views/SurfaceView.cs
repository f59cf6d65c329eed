// Stands in for Android.Views.SurfaceView of Mono.Android: a view with its own surface. As on Android, the surface is
// made once the view is attached to a window (the holder's callbacks hear SurfaceCreated and SurfaceChanged on the next
// turn of the main looper) and destroyed when it is detached; nothing composes or shows it on this machine.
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

		protected override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();
			new Android.OS.Handler (Android.OS.Looper.MainLooper).Post (() => {
				if (IsAttachedToWindow && holder.Surface == null)
					holder.Create (Width, Height);
			});
		}

		protected override void OnDetachedFromWindow ()
		{
			holder.Destroy ();
			base.OnDetachedFromWindow ();
		}

		sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
		{
			readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback> ();

			public Surface Surface { get; private set; }

			internal void Create (int width, int height)
			{
				Surface = new Surface ();
				foreach (var callback in callbacks.ToArray ())
					callback.SurfaceCreated (this);
				foreach (var callback in callbacks.ToArray ())
					callback.SurfaceChanged (this, Android.Graphics.Format.Rgba8888, width, height);
			}

			internal void Destroy ()
			{
				if (Surface == null)
					return;
				foreach (var callback in callbacks.ToArray ())
					callback.SurfaceDestroyed (this);
				Surface.Release ();
				Surface = null;
			}

			public void AddCallback (ISurfaceHolderCallback callback) => callbacks.Add (callback);

			public void RemoveCallback (ISurfaceHolderCallback callback) => callbacks.Remove (callback);

			public void SetFixedSize (int width, int height)
			{
			}
		}
	}
}
