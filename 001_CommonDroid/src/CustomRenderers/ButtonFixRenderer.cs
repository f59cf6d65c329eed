/*
 * Swaps in a renderer for every Xamarin.Forms Button so the images drawn beside its text take the
 * button's text colour as a tint. The tint is applied when an element is attached and again
 * whenever TextColor changes.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Common.Droid.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using ButtonRenderer = Xamarin.Forms.Platform.Android.ButtonRenderer;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Button), typeof(Common.Droid.CustomRenderers.ButtonFixRenderer))]

namespace Common.Droid.CustomRenderers
{
    public class ButtonFixRenderer : ButtonRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            SetTint();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Xamarin.Forms.Button.TextColorProperty.PropertyName)
                SetTint();
        }

        void SetTint()
        {
            // Returns early when the native control is not built yet or no element is attached.
            if (Control == null || Element == null)
                return;


            var buttonElementTextColor = Element.TextColor;

            // A default text colour leaves the drawables' current tint as it is.
            if (buttonElementTextColor != Xamarin.Forms.Color.Default)
            {
                // GetCompoundDrawables returns four slots (start, top, end, bottom), and empty
                // slots are null.
                foreach (var drawable in Control.GetCompoundDrawables())
                {
                    if (drawable != null)
                        drawable.SetTintColor(buttonElementTextColor);
                }
            }
        }
    }
}
