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

        /// <summary>
        /// What a list row shows at its right edge (a checkmark for a picked row, ...).
        /// </summary>
        public static readonly BindableProperty AccessoryTypeProperty =
            BindableProperty.CreateAttached("AccessoryType", typeof(AccessoryType), typeof(ListViewExtensions), AccessoryType.None);

        public static AccessoryType GetAccessoryType(this Cell cell) => (AccessoryType)cell.GetValue(AccessoryTypeProperty);

        public static void SetAccessoryType(this Cell cell, AccessoryType accessoryType) => cell.SetValue(AccessoryTypeProperty, accessoryType);
    }
}
