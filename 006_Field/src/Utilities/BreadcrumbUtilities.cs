using Common.Utilities;
using Xamarin.Forms;

namespace Field.Utilities
{
    public static class BreadcrumbUtilities
    {
        /// <summary>
        /// Names the way back: the page under the current one in its navigation stack shows its own
        /// title on the back button. A page opened modally has none under it, so nothing changes.
        /// </summary>
        public static void UpdateBreadcrumb()
        {
            var stack = CalbedexUtil.GetCurrentPage()?.Navigation?.NavigationStack;
            if (stack == null || stack.Count < 2)
                return;

            var previous = stack[stack.Count - 2];
            NavigationPage.SetBackButtonTitle(previous, previous.Title);
        }
    }
}
