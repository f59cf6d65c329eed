// Stands in for Xamarin.Forms.Platform.Android.OpenGLViewRenderer: shows an OpenGLView in a GLSurfaceView whose renderer
// runs the view's OnDisplay with the surface's rectangle (pixels) on the GL thread. A render loop (HasRenderLoop) draws
// continuously, else a frame is drawn when the view asks (Display). The surface follows the element's size, as
// Xamarin.Forms' VisualElementTracker lays the native view out.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Opengl;
using Javax.Microedition.Khronos.Egl;
using Javax.Microedition.Khronos.Opengles;

[assembly: Xamarin.Forms.ExportRenderer (typeof (Xamarin.Forms.OpenGLView), typeof (Xamarin.Forms.Platform.Android.OpenGLViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
	public class OpenGLViewRenderer : ViewRenderer<OpenGLView, GLSurfaceView>
	{
		public OpenGLViewRenderer (Context context)
			: base (context)
		{
		}

		protected override void OnElementChanged (ElementChangedEventArgs<OpenGLView> e)
		{
			if (e.OldElement != null)
				((IOpenGlViewController) e.OldElement).DisplayRequested -= Render;
			if (e.NewElement != null) {
				var surfaceView = Control;
				if (surfaceView == null) {
					surfaceView = new GLSurfaceView (Context);
					surfaceView.SetEGLContextClientVersion (2);
					SetNativeControl (surfaceView);
				}
				((IOpenGlViewController) e.NewElement).DisplayRequested += Render;
				surfaceView.SetRenderer (new Renderer (e.NewElement));
				SetRenderMode ();
				UpdateLayout ();
			}
			base.OnElementChanged (e);
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged (sender, e);
			if (e.PropertyName == OpenGLView.HasRenderLoopProperty.PropertyName)
				SetRenderMode ();
			else if (e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
				UpdateLayout ();
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && Element != null)
				((IOpenGlViewController) Element).DisplayRequested -= Render;
			base.Dispose (disposing);
		}

		void SetRenderMode () => Control.RenderMode = Element.HasRenderLoop ? GLSurfaceView.RendermodeContinuously : GLSurfaceView.RendermodeWhenDirty;

		void Render (object sender, EventArgs e)
		{
			if (Element.HasRenderLoop)
				return;
			Control.RequestRender ();
		}

		class Renderer : Java.Lang.Object, GLSurfaceView.IRenderer
		{
			readonly OpenGLView model;
			Rectangle rect;

			public Renderer (OpenGLView model)
			{
				this.model = model;
			}

			public void OnDrawFrame (IGL10 gl) => model.OnDisplay?.Invoke (rect);

			public void OnSurfaceChanged (IGL10 gl, int width, int height) => rect = new Rectangle (0, 0, width, height);

			public void OnSurfaceCreated (IGL10 gl, EGLConfig config)
			{
			}
		}
	}
}
