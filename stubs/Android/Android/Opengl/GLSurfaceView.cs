// Stands in for Android.Opengl.GLSurfaceView of Mono.Android: a surface view whose renderer runs on its own GL thread, as
// Android's does. Once the view is laid out with a size, the thread tells the renderer of the surface (created, then
// changed to the view's size in pixels) and draws a frame whenever one is requested (RequestRender, a new size) or, in
// RendermodeContinuously, about every 16 ms. As EGL does, the surface's GL context (the OpenTK stand-in's GLContext) is
// made current on the GL thread before the renderer is told of the surface; its GL calls draw nothing on this machine.
using System;
using System.Threading;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Opengl
{
	[Register ("android/opengl/GLSurfaceView", DoNotGenerateAcw = true)]
	public class GLSurfaceView : Android.Views.SurfaceView
	{
		public const int RendermodeWhenDirty = 0;
		public const int RendermodeContinuously = 1;

		public GLSurfaceView (Context context)
			: base (context)
		{
		}

		public GLSurfaceView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected GLSurfaceView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		readonly object gate = new object ();
		int renderMode = RendermodeContinuously;
		bool requested = true, paused, exited;

		public IRenderer Renderer { get; private set; }

		public virtual int RenderMode {
			get => renderMode;
			set { lock (gate) { renderMode = value; Monitor.PulseAll (gate); } }
		}

		public virtual bool PreserveEGLContextOnPause { get; set; }

		public void SetEGLContextClientVersion (int version) => EGLContextClientVersion = version;

		public int EGLContextClientVersion { get; private set; } = 1;

		/// <summary>As Android: one renderer a view; setting it starts the view's GL thread.</summary>
		public void SetRenderer (IRenderer renderer)
		{
			if (Renderer != null)
				throw new Java.Lang.IllegalStateException ("setRenderer has already been called for this instance.");
			Renderer = renderer;
			new Thread (RunGLThread) { IsBackground = true, Name = "GLThread" }.Start ();
		}

		public void RequestRender ()
		{
			lock (gate) { requested = true; Monitor.PulseAll (gate); }
		}

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged (w, h, oldw, oldh);
			RequestRender ();
		}

		/// <summary>The GL thread: waits for a surface (a laid out size) and a frame to draw, then has the renderer draw it.</summary>
		void RunGLThread ()
		{
			int width = 0, height = 0;
			bool created = false;
			while (true) {
				lock (gate) {
					while (!exited && (paused || Width <= 0 || Height <= 0 || (!requested && renderMode != RendermodeContinuously)))
						Monitor.Wait (gate);
					if (exited)
						return;
					requested = false;
				}
				if (!created) {
					new OpenTK.Graphics.GLContext ().MakeCurrent ();
					Renderer.OnSurfaceCreated (null, null);
					created = true;
				}
				if (Width != width || Height != height) {
					width = Width;
					height = Height;
					Renderer.OnSurfaceChanged (null, width, height);
				}
				Renderer.OnDrawFrame (null);
				if (renderMode == RendermodeContinuously)
					Thread.Sleep (16);
			}
		}

		public void QueueEvent (Action r) => r ();

		public virtual void OnPause ()
		{
			lock (gate) { paused = true; }
		}

		public virtual void OnResume ()
		{
			lock (gate) { paused = false; Monitor.PulseAll (gate); }
		}

		protected override void Dispose (bool disposing)
		{
			lock (gate) { exited = true; Monitor.PulseAll (gate); }
			base.Dispose (disposing);
		}

		[Register ("android/opengl/GLSurfaceView$Renderer", "", "Android.Opengl.GLSurfaceView/IRendererInvoker")]
		public interface IRenderer : IJavaObject
		{
			void OnDrawFrame (Javax.Microedition.Khronos.Opengles.IGL10 gl);
			void OnSurfaceChanged (Javax.Microedition.Khronos.Opengles.IGL10 gl, int width, int height);
			void OnSurfaceCreated (Javax.Microedition.Khronos.Opengles.IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config);
		}
	}
}
