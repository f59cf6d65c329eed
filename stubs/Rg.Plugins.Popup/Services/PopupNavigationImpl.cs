// Stands in for Rg.Plugins.Popup's popup navigation: keeps the stack of open popups, gives each page
// its parent, platform-enables it while open (as its renderer does, so its alerts go out), sends
// Appearing/Disappearing, runs the page's animation and raises the navigation events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushing;
        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popping;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => _popupStack.ToList();

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (_popupStack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");

            Pushing?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            _popupStack.Add(page);

            animate = CanBeAnimated(page, animate);
            if (animate)
                page.PreparingAnimation();

            // The popup lies over the application's current page, which becomes its parent.
            page.Parent = Application.Current?.MainPage ?? (Element)Application.Current;
            // Nothing is drawn in this stub: the page only gets a parent and is marked
            // platform-enabled, whereas the library hands it to a platform renderer that shows it
            // over the current page.
            page.IsPlatformEnabled = true;
            page.SendAppearingInternal();

            if (animate)
                await page.AppearingAnimation();

            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }

        public Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync(_popupStack.Last(), animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            // The pages close from the top down, each one once.
            foreach (var page in _popupStack.AsEnumerable().Reverse().ToList())
                await RemovePageAsync(page, animate);
        }

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (!_popupStack.Contains(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");

            Popping?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            _popupStack.Remove(page);

            animate = CanBeAnimated(page, animate);
            if (animate)
                await page.DisappearingAnimation();

            page.SendDisappearingInternal();
            page.IsPlatformEnabled = false;
            page.Parent = null;

            if (animate)
                page.DisposingAnimation();

            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }

        private static bool CanBeAnimated(PopupPage page, bool animate)
        {
            return animate && page.IsAnimationEnabled && page.Animation != null;
        }
    }
}
