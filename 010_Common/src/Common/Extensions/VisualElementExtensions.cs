using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Extensions
{
    public static class VisualElementExtensions
    {
        /// <summary>
        /// Like IsVisible, with a fade: the element fades in when set true, and fades out before
        /// it is hidden when set false.
        /// </summary>
        public static readonly BindableProperty IsVisibleAnimatedProperty =
            BindableProperty.CreateAttached("IsVisibleAnimated", typeof(bool), typeof(VisualElementExtensions), true,
                propertyChanged: OnIsVisibleAnimatedChanged);

        public static bool GetIsVisibleAnimated(BindableObject view) => (bool)view.GetValue(IsVisibleAnimatedProperty);

        public static void SetIsVisibleAnimated(BindableObject view, bool value) => view.SetValue(IsVisibleAnimatedProperty, value);

        private static async void OnIsVisibleAnimatedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is VisualElement element))
                return;
            if ((bool)newValue)
            {
                element.Opacity = 0;
                element.IsVisible = true;
                await element.FadeToFixed(1);
            }
            else
            {
                await element.FadeToFixed(0);
                // Shown again while fading out: stay visible.
                if (!GetIsVisibleAnimated(element))
                    element.IsVisible = false;
            }
        }

        /// <summary>
        /// Fades the element to <paramref name="opacity"/>; the opacity is set in the end even
        /// where no animation runs.
        /// </summary>
        public static async Task<bool> FadeToFixed(this VisualElement element, double opacity, uint length = 250, Easing easing = null)
        {
            var finished = await Device.InvokeOnMainThreadAsync(() => element.FadeTo(opacity, length, easing));
            element.Opacity = opacity;
            return finished;
        }
    }
}
