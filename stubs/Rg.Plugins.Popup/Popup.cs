// Stands in for Rg.Plugins.Popup's Popup class: start-up and the hardware back button.
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// The back button goes to the top popup first; when no popup is open, the handler (the
        /// activity's own back handling) runs. Returns true when a popup took the press.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popupStack = PopupNavigation.Instance.PopupStack;
            if (popupStack.Count > 0)
            {
                var lastPage = popupStack.Last();
                var isPreventClose = lastPage.SendBackButtonPressed();
                if (!isPreventClose)
                    _ = PopupNavigation.Instance.RemovePageAsync(lastPage);
                return true;
            }

            backPressedHandler?.Invoke();
            return false;
        }
    }
}
