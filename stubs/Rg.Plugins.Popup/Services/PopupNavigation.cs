// Stands in for Rg.Plugins.Popup's PopupNavigation: the one popup stack of the app.
using Rg.Plugins.Popup.Contracts;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static IPopupNavigation s_popupNavigation;

        public static IPopupNavigation Instance => s_popupNavigation ?? (s_popupNavigation = new PopupNavigationImpl());

        public static void SetInstance(IPopupNavigation instance)
        {
            s_popupNavigation = instance;
        }
    }
}
