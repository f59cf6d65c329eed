/*
 * Swaps in a renderer for FFImageLoading CachedImage views so that shared code can dispose an
 * image view by message, and so that touch errors do not crash the app. When the element is a
 * Common.Controls.CachedImage with a non-blank DisposeTag, the renderer subscribes to
 * MessagingCenter under that tag. A message with that name clears the element's Source and
 * disposes the renderer. The subscription is renewed on attach and whenever the DisposeTag
 * property changes.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Common.Controls;
using Common.Utilities;
using FFImageLoading.Forms.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(FFImageLoading.Forms.CachedImage), typeof(Common.Droid.CustomRenderers.CachedImageFixRenderer))]

namespace Common.Droid.CustomRenderers
{
    public class CachedImageFixRenderer : CachedImageRenderer
    {
        /// <summary>
        /// Name of the MessagingCenter message this renderer listens for; stays null until a
        /// non-blank tag is subscribed.
        /// </summary>
        string? DisposeTag = null;
        public CachedImageFixRenderer()
        {
        }

        /// <summary>
        /// Constructor the Android runtime calls to wrap an existing Java object.
        /// </summary>
        public CachedImageFixRenderer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FFImageLoading.Forms.CachedImage> e)
        {
            base.OnElementChanged(e);
            SetDisposeTag();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "DisposeTag")
                SetDisposeTag();
        }

        public override bool OnTouchEvent(MotionEvent? e)
        {
            try
            {
                // An exception from the base touch handling is reported and the touch is treated
                // as unhandled instead of propagating.
                return base.OnTouchEvent(e);
            }
            catch (Exception ex)
            {
                CrashReporting.ReportError(ex);
                return false;
            }
        }

        /// <summary>
        /// MessagingCenter callback: the sender is ignored and any exception during disposal is
        /// swallowed.
        /// </summary>
        void Dispose_CachedImage(object? o)
        {
            try
            {
                ExplicitDispose();
            }
            catch
            {

            }
        }

        void ExplicitDispose()
        {
            // Unsubscribing first means a repeated message under the same tag cannot reach this
            // renderer again after it is disposed.
            UnsubscribeDisposeTag();
            if (Element != null)
                Element.Source = null;
            Dispose(true); //explicity dispose
        }

        void SetDisposeTag()
        {
            UnsubscribeDisposeTag(); //if user sets multiple times we should remove old tag

            // Elements that are not the shared CachedImage subclass have no tag, so they stay
            // unsubscribed.
            var tag = (Element as Common.Controls.CachedImage)?.DisposeTag;
            SubscribeDisposeTag(tag);

        }

        void UnsubscribeDisposeTag()
        {
            if (string.IsNullOrWhiteSpace(DisposeTag))
                return;

            MessagingCenter.Unsubscribe<Object>(this, DisposeTag!);
        }

        void SubscribeDisposeTag(string? disposeTag)
        {
            // A null or blank tag leaves the renderer with no subscription and keeps the field
            // unchanged.
            if (string.IsNullOrWhiteSpace(disposeTag))
                return;

            DisposeTag = disposeTag;
            MessagingCenter.Subscribe<object>(this, DisposeTag!, Dispose_CachedImage);
        }

    }
}
