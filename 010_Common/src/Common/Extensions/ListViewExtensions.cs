using Xamarin.Forms;

namespace Common.Extensions
{
    /// <summary>
    /// Attached properties the list view renderers read.
    /// </summary>
    public static class ListViewExtensions
    {
        /// <summary>
        /// Lets a list inside a scrolling parent scroll together with it (Android nested scrolling).
        /// </summary>
        public static readonly BindableProperty NestedScrollingEnabledProperty =
            BindableProperty.CreateAttached("NestedScrollingEnabled", typeof(bool), typeof(ListViewExtensions), false);

        public static bool GetNestedScrollingEnabled(BindableObject view) => (bool)view.GetValue(NestedScrollingEnabledProperty);

        public static void SetNestedScrollingEnabled(BindableObject view, bool value) => view.SetValue(NestedScrollingEnabledProperty, value);
    }
}
