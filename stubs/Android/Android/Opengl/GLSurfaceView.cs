// Stands in for Android.Opengl.GLSurfaceView of Mono.Android: a surface view with a GL renderer. With no window
// surface on this machine no GL context is made, so the renderer is never called.
using System;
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

		public IRenderer Renderer { get; private set; }

		public virtual int RenderMode { get; set; } = RendermodeContinuously;

		public virtual bool PreserveEGLContextOnPause { get; set; }

		public void SetEGLContextClientVersion (int version) => EGLContextClientVersion = version;

		public int EGLContextClientVersion { get; private set; } = 1;

		public void SetRenderer (IRenderer renderer) => Renderer = renderer;

		public void RequestRender ()
		{
		}

		public void QueueEvent (Action r) => r ();

		public virtual void OnPause ()
		{
		}

		public virtual void OnResume ()
		{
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
