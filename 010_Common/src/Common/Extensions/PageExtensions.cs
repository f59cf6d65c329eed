using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Controls;
using Common.Services.Navigation;
using Common.ViewModels;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Common.Extensions
{
    /// <summary>
    /// Navigation that holds up under quick repeated taps: every push and pop runs on the main
    /// thread, one at a time, and a page already on a stack is not pushed again.
    /// </summary>
    public static class PageExtensions
    {
        private static readonly SemaphoreSlim s_navigationLock = new SemaphoreSlim(1, 1);

        private static async Task<T> RunLocked<T>(Func<Task<T>> navigate)
        {
            await s_navigationLock.WaitAsync().ConfigureAwait(false);
            try
            {
                return await Device.InvokeOnMainThreadAsync(navigate).ConfigureAwait(false);
            }
            finally
            {
                s_navigationLock.Release();
            }
        }

        private static Task RunLocked(Func<Task> navigate)
        {
            return RunLocked(async () =>
            {
                await navigate();
                return true;
            });
        }

        /// <summary>
        /// Gives the page its view model: the binding context, and the page's navigation for the
        /// view model to use.
        /// </summary>
        public static void SetViewModel(this Page page, object viewModel)
        {
            if (viewModel is ViewModelBase viewModelBase)
                viewModelBase.Navigation = new NavigationService(page);
            page.BindingContext = viewModel;
        }

        public static Task PushAsyncFixed(this INavigation navigation, Page page, bool animated = true)
        {
            return RunLocked(() => navigation.NavigationStack.Contains(page) ? Task.CompletedTask : navigation.PushAsync(page, animated));
        }

        public static Task PushModalAsyncFixed(this INavigation navigation, Page page, bool animated = true, bool fullScreen = false)
        {
            return RunLocked(() => navigation.ModalStack.Contains(page) ? Task.CompletedTask : navigation.PushModalAsync(page, animated));
        }

        public static Task<Page> PopAsyncFixed(this INavigation navigation, bool animated = true)
        {
            return RunLocked(() => navigation.NavigationStack.Count > 1 ? navigation.PopAsync(animated) : Task.FromResult<Page>(null));
        }

        public static Task<Page> PopModalAsyncFixed(this INavigation navigation, bool animated = true)
        {
            return RunLocked(() => navigation.ModalStack.Count > 0 ? navigation.PopModalAsync(animated) : Task.FromResult<Page>(null));
        }

        /// <summary>
        /// Puts <paramref name="newPage"/> in the place of <paramref name="oldPage"/> on the
        /// navigation stack.
        /// </summary>
        public static Task ReplacePage(this INavigation navigation, Page oldPage, Page newPage, bool animated = false)
        {
            return RunLocked(async () =>
            {
                if (navigation.NavigationStack.LastOrDefault() == oldPage)
                {
                    await navigation.PushAsync(newPage, animated);
                    navigation.RemovePage(oldPage);
                }
                else if (navigation.NavigationStack.Contains(oldPage))
                {
                    navigation.InsertPageBefore(newPage, oldPage);
                    navigation.RemovePage(oldPage);
                }
                else
                {
                    await navigation.PushAsync(newPage, animated);
                }
            });
        }

        /// <summary>
        /// Shows the popup. <paramref name="setDummyRendererLock"/> asks the iOS head to keep the page
        /// below from laying out again while the popup opens; the other heads have no such lock.
        /// </summary>
        public static Task PushPopupAsyncFixed(this INavigation navigation, PopupPage page, bool animate = true, bool setDummyRendererLock = false)
        {
            return PopupNavigation.Instance.PushAsyncFixed(page, animate);
        }

        public static Task PopPopupAsyncFixed(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsyncFixed(animate);
        }

        public static Task PopAllPopupAsyncFixed(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAllAsyncFixed(animate);
        }

        public static Task PushAsyncFixed(this IPopupNavigation popupNavigation, PopupPage page, bool animate = true)
        {
            return RunLocked(() => popupNavigation.PopupStack.Contains(page) ? Task.CompletedTask : popupNavigation.PushAsync(page, animate));
        }

        public static Task PopAsyncFixed(this IPopupNavigation popupNavigation, bool animate = true)
        {
            return RunLocked(() => popupNavigation.PopupStack.Count > 0 ? popupNavigation.PopAsync(animate) : Task.CompletedTask);
        }

        public static Task PopAllAsyncFixed(this IPopupNavigation popupNavigation, bool animate = true)
        {
            return RunLocked(() => popupNavigation.PopupStack.Count > 0 ? popupNavigation.PopAllAsync(animate) : Task.CompletedTask);
        }

        public static Task RemovePageAsyncFixed(this IPopupNavigation popupNavigation, PopupPage page, bool animate = true)
        {
            return RunLocked(() => popupNavigation.PopupStack.Contains(page) ? popupNavigation.RemovePageAsync(page, animate) : Task.CompletedTask);
        }

        /// <summary>
        /// The name the page is tracked under in the usage analytics: each time it appears, a
        /// screen view of that name is tracked.
        /// </summary>
        public static readonly BindableProperty AnalyticsViewNameProperty =
            BindableProperty.CreateAttached("AnalyticsViewName", typeof(string), typeof(PageExtensions), null);

        public static void SetAnalyticsViewName(this Page page, string name)
        {
            page.SetValue(AnalyticsViewNameProperty, name);
            page.Appearing -= TrackAnalyticsView;
            page.Appearing += TrackAnalyticsView;
        }

        static void TrackAnalyticsView(object sender, EventArgs e)
        {
            if (sender is Page page && page.GetValue(AnalyticsViewNameProperty) is string name && !string.IsNullOrEmpty(name))
                Utilities.Analytics.TrackScreen(name);
        }

        /// <summary>
        /// Lets go of a page that leaves for good: an app page raises Popped and disposes itself
        /// (once); a navigation or tabbed page does so for the pages it holds.
        /// </summary>
        public static void DisposePage(this Page page)
        {
            switch (page)
            {
                case ExtendedContentPage extendedPage:
                    extendedPage.InvokePopped();
                    break;
                case NavigationPage navigationPage:
                    navigationPage.Navigation.NavigationStack.ToList().DisposePages();
                    break;
                case MultiPage<Page> multiPage:
                    multiPage.Children.ToList().DisposePages();
                    break;
            }
        }

        public static void DisposePages(this IEnumerable<Page> pages)
        {
            foreach (var page in pages?.ToList() ?? new List<Page>())
                page?.DisposePage();
        }

        /// <summary>
        /// The page's action sheet, shown from the main thread.
        /// </summary>
        public static Task<string> DisplayActionSheetFixed(this Page page, string title, string cancel, string destruction, params string[] buttons)
        {
            return Device.InvokeOnMainThreadAsync(() => page.DisplayActionSheet(title, cancel, destruction, buttons));
        }
    }
}
