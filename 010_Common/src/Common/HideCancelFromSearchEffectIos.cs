using Xamarin.Forms;

namespace Common
{
    /// <summary>
    /// Hides the Cancel button of a search bar on iOS; the other platforms have none and ignore it.
    /// </summary>
    public class HideCancelFromSearchEffectIos : RoutingEffect
    {
        public HideCancelFromSearchEffectIos() : base("Common.HideCancelFromSearchEffectIos")
        {
        }
    }
}
