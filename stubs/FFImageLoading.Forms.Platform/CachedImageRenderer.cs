// Stands in for FFImageLoading.Forms.Platform's CachedImageRenderer: shows a CachedImage with a native ImageView,
// kept visible or hidden with the element. This machine draws nothing: the image itself is loaded by CachedImage.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer : ViewRenderer<CachedImage, ImageView>
    {
        [Obsolete("This constructor is obsolete as of version 2.5. Please use CachedImageRenderer(Context) instead.")]
        public CachedImageRenderer() : this(Xamarin.Forms.Forms.Context)
        {
        }

        public CachedImageRenderer(Context context) : base(context)
        {
        }

        public CachedImageRenderer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override ImageView CreateNativeControl() => new ImageView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<CachedImage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            // The ImageView never receives the loaded image here. In FFImageLoading, this renderer
            // runs the load itself and sets the result on its native view.
            if (Control == null)
                SetNativeControl(CreateNativeControl());
            UpdateVisibility();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && e.PropertyName == Xamarin.Forms.VisualElement.IsVisibleProperty.PropertyName)
                UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            Control.Visibility = Element.IsVisible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
        }
    }
}
