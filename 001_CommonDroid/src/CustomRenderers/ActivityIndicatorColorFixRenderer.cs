/*
 * Swaps in a renderer for every Xamarin.Forms ActivityIndicator so the spinner is always tinted.
 * An element left at the default colour gets a fixed dark green, and any other element keeps its
 * own colour. The colour goes on the indeterminate drawable each time a new element is attached.
 */
using Android.Graphics;
using Common.Utilities;
using Xamarin.Forms.Platform.Android;
using ActivityIndicatorRenderer = Xamarin.Forms.Platform.Android.ActivityIndicatorRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ActivityIndicator), typeof(Common.Droid.CustomRenderers.ActivityIndicatorColorFixRenderer))]

namespace Common.Droid.CustomRenderers
{
    public class ActivityIndicatorColorFixRenderer : ActivityIndicatorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ActivityIndicator> e)
        {
            base.OnElementChanged(e);
            if(e.NewElement == null)
            {
                return;
            }
            var color = e.NewElement.Color;

            if(color == Xamarin.Forms.Color.Default)
            {
                color = CalbedexColors.CalbedexDarkGreen;
            }

            // SrcIn keeps the drawable's shape and alpha and replaces its colour with the chosen
            // one.
            Control.IndeterminateDrawable.SetColorFilter(color.ToAndroid(), PorterDuff.Mode.SrcIn);
        }
    }
}
