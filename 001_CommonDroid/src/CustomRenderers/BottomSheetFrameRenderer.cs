/*
 * Renders the shared BottomSheet control through the AppCompat Frame renderer. On each new element
 * it sets the native CardView's elevation to 50 when HasShadow is true, or to 0 otherwise.
 */
using Android.Content;
using AndroidX.CardView.Widget;
using AndroidX.Core.View;
using Common.Controls;
using Xamarin.Forms.Platform.Android.AppCompat;
using Frame = Xamarin.Forms.Frame;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.BottomSheet), typeof(Common.Droid.CustomRenderers.BottomSheetFrameRenderer))]

namespace Common.Droid.CustomRenderers
{
    public class BottomSheetFrameRenderer : FrameRenderer
    {
        public BottomSheetFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
            // The pattern match skips the step when the native control is not a CardView.
            if (e.NewElement != null && Control is CardView cv)
            {
                ViewCompat.SetElevation(cv, Element is BottomSheet sheet && sheet.HasShadow ? 50 : 0);
            }
        }
    }
}
