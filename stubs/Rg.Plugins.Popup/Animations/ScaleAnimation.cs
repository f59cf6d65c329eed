// Stands in for Rg.Plugins.Popup's ScaleAnimation, the popups' default: the content fades and scales in and out.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation : IPopupAnimation
    {
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;

        private double _defaultScale;
        private double _defaultOpacity;

        public void Preparing(View content, PopupPage page)
        {
            if (content == null)
                return;
            _defaultScale = content.Scale;
            _defaultOpacity = content.Opacity;
            content.Scale = ScaleIn;
            content.Opacity = 0;
        }

        public void Disposing(View content, PopupPage page)
        {
            if (content == null)
                return;
            content.Scale = _defaultScale;
            content.Opacity = _defaultOpacity;
        }

        public Task Appearing(View content, PopupPage page)
        {
            return Animate(content, _defaultScale, _defaultOpacity, DurationIn);
        }

        public Task Disappearing(View content, PopupPage page)
        {
            if (content == null)
                return Task.CompletedTask;
            _defaultScale = content.Scale;
            _defaultOpacity = content.Opacity;
            return Animate(content, ScaleOut, 0, DurationOut);
        }

        private static async Task Animate(View content, double scale, double opacity, uint duration)
        {
            if (content == null)
                return;
            // Without a running platform there is no animation clock: the end state is set at once.
            // Where the clock is stopped (the app in the background), the end state is set once the
            // duration has passed, so that the popup still opens and closes.
            if (HasPlatform)
            {
                var animation = Task.WhenAll(content.ScaleTo(scale, duration, Easing.SinOut), content.FadeTo(opacity, duration, Easing.SinOut));
                await Task.WhenAny(animation, Task.Delay((int)duration + 100));
                if (animation.IsCompleted)
                    return;
                content.AbortAnimation("ScaleTo");
                content.AbortAnimation("FadeTo");
            }
            content.Scale = scale;
            content.Opacity = opacity;
        }

        private static bool HasPlatform
        {
            get
            {
                try
                {
                    return Device.PlatformServices != null;
                }
                catch (System.InvalidOperationException)
                {
                    return false;
                }
            }
        }
    }
}
