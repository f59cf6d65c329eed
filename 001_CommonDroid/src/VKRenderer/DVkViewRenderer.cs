/*
 * Hosts a Vulkan instance inside a Xamarin.Forms DVkView on Android, drawing into a SurfaceView
 * whose holder callbacks drive its lifetime. When the surface is created, the native window handle
 * is taken, the instance is built or given the new surface, and it is passed to the element. A
 * self-rearming timer then sends Invalidate to the UI thread, and each OnDraw calls the element's
 * OnDisplay with the view bounds. When the surface is destroyed, the timer is stopped and
 * disposed, the element is marked disposed, and the window is released. Element.IsDisposed is the
 * shared flag that ends the loop and guards teardown.
 */
#region Using Directives

using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Rectangle = Xamarin.Forms.Rectangle;
using Common.Controls;
using Common.Droid.VKRenderer.DVkCore;
using Runtime = Android.Runtime;

#endregion

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.DVkView<Common.Droid.VKRenderer.DVkCore.DVkInstance>), typeof(Common.Droid.VKRenderer.DVkViewRenderer))]

namespace Common.Droid.VKRenderer
{
    public class DVkViewRenderer : ViewRenderer<DVkView<DVkInstance>, Android.Views.SurfaceView>,
        Android.Views.ISurfaceHolderCallback, IVulkanAppHost
    {
        /// <summary>
        /// Set in SurfaceCreated and released in SurfaceDestroyed.
        /// </summary>
        public IntPtr WindowHandle { get; private set; }

        /// <summary>
        /// Kept across surface loss, so a recreated surface reuses this instance through
        /// RecreateSurface instead of building a new one.
        /// </summary>
        private DVkInstance _vulkanInstance;

        int IVulkanAppHost.Width => Width;
        int IVulkanAppHost.Height => Height;

        public DVkViewRenderer(Context context) : base(context)
        {
            AutoPackage = false; //Do not autoapply stylesheets
            SetWillNotDraw(false); //Allow drawing, should not be slower.
        }

        /// <summary>
        /// Each handle obtained here holds a reference that must be balanced by
        /// ANativeWindow_release.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("android", EntryPoint = "ANativeWindow_fromSurface")]
        private static extern IntPtr ANativeWindow_fromSurface(IntPtr jni, IntPtr surface);

        [System.Runtime.InteropServices.DllImport("android", EntryPoint = "ANativeWindow_release")]
        private static extern void ANativeWindow_release(IntPtr surface);

        protected override void OnElementChanged(
            ElementChangedEventArgs<DVkView<DVkInstance>> e)
        {
            base.OnElementChanged(e);

            // The holder callback is added only when the SurfaceView is first created, so it is
            // registered once.
            if (e.NewElement != null)
            {
                var surfaceView = Control;
                if (surfaceView == null)
                {
                    surfaceView = CreateNativeControl();
                    surfaceView.Holder.AddCallback(this);
                    SetNativeControl(surfaceView);
                }
            }
        }

        protected override Android.Views.SurfaceView CreateNativeControl()
        {
            return new Android.Views.SurfaceView(Context);
        }

        // Render loop:
        protected override void OnDraw(Canvas canvas)
        {
            // The pattern matches both null and disposed, so nothing is drawn before the instance
            // exists or after it is disposed.
            if (_vulkanInstance is not { IsDisposed: false }) return;
            // Each frame receives a rectangle at the origin with the view's current size.
            Element.OnDisplay(new Rectangle(0, 0, Width, Height));
            base.OnDraw(canvas);
        }

        // Called whenever the render surface is created or recreated. See https://developer.android.com/reference/android/view/SurfaceHolder.Callback.html#surfaceCreated(android.view.SurfaceHolder)
        public void SurfaceCreated(Android.Views.ISurfaceHolder holder)
        {
            // This is needed to render
            WindowHandle = ANativeWindow_fromSurface(Runtime.JNIEnv.Handle, holder.Surface.Handle);

            if (_vulkanInstance == null)
            {
                _vulkanInstance = new DVkInstance(this);
            }
            else
            {
                // A disposed instance is not revived: the method returns before the timer is
                // armed, so no render loop starts.
                if (_vulkanInstance.IsDisposed) return;
                _vulkanInstance.RecreateSurface(this);
            }

            Element.VulkanInstance = _vulkanInstance;

            // A due time of 0 with period -1 fires once right away. Each tick re-arms itself only
            // after Send returns, and Send is synchronous, so ticks never overlap.
            _tickTimer = new System.Threading.Timer(state =>
            {
                Android.App.Application.SynchronizationContext.Send(_ =>
                {
                    // When Element is null, null == false is false, so the check falls through to
                    // the instance test.
                    if (Element?.HasRenderLoop == false || _vulkanInstance.IsDisposed) return;
                    Invalidate();
                }, state);

                // The loop continues only while the element is live; SurfaceDestroyed sets
                // IsDisposed to stop it.
                if (Element is { IsDisposed: false })
                {
                    try
                    {
                        _tickTimer.Change(0, -1);
                    }
                    catch (ObjectDisposedException)
                    {
                        // The surface was destroyed between the check and the re-arm; the loop ends here.
                    }
                }
            }, null, 0, -1);


            // Clears the flag so that the next SurfaceDestroyed runs its teardown.
            Element.IsDisposed = false;
        }

        /// <summary>
        /// A new timer is created for each surface and disposed when that surface goes away.
        /// </summary>
        private Timer _tickTimer;

        // Called after surfaceCreated. See https://developer.android.com/reference/android/view/SurfaceHolder.Callback.html#surfaceCreated(android.view.SurfaceHolder)
        public void SurfaceChanged(
            Android.Views.ISurfaceHolder holder,
            [Runtime.GeneratedEnum] Format format,
            int width,
            int height)
        {
        }

        // Called when the render surface is destroyed/lost. See https://developer.android.com/reference/android/view/SurfaceHolder.Callback.html#surfaceDestroyed(android.view.SurfaceHolder)
        public void SurfaceDestroyed(Android.Views.ISurfaceHolder holder)
        {
            // Makes teardown run once for each created surface.
            if (Element.IsDisposed) return;
            // Disabling the timer before disposing it stops further ticks; a tick that tries to
            // re-arm afterwards hits ObjectDisposedException, which the callback catches.
            _tickTimer.Change(-1, -1);
            _tickTimer.Dispose();
            Element.IsDisposed = true;
            // Balances the reference taken by ANativeWindow_fromSurface in SurfaceCreated.
            ANativeWindow_release(WindowHandle);
        }
    }
}
