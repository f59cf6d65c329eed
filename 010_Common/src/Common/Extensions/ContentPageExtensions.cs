using Xamarin.Forms;

namespace Common.Extensions
{
    /// <summary>
    /// iOS-only page settings, kept as attached properties that the iOS page renderer reads
    /// (Android has no status bar style per page and no swipe-back gesture).
    /// </summary>
    public static class ContentPageExtensions
    {
        public enum StatusBarStyleiOSEnum
        {
            Default,
            LightContent,
            DarkContent,
        }

        public static readonly BindableProperty IOSSwipeBackEnabledProperty =
            BindableProperty.CreateAttached("IOSSwipeBackEnabled", typeof(bool), typeof(ContentPageExtensions), true);

        public static readonly BindableProperty StatusBarStyleiOSProperty =
            BindableProperty.CreateAttached("StatusBarStyleiOS", typeof(StatusBarStyleiOSEnum), typeof(ContentPageExtensions), StatusBarStyleiOSEnum.Default);

        public static bool GetIOSSwipeBackEnabled(this BindableObject page) => (bool)page.GetValue(IOSSwipeBackEnabledProperty);

        public static void SetIOSSwipeBackEnabled(this BindableObject page, bool value) => page.SetValue(IOSSwipeBackEnabledProperty, value);

        public static StatusBarStyleiOSEnum GetStatusBarStyleiOS(this BindableObject page) => (StatusBarStyleiOSEnum)page.GetValue(StatusBarStyleiOSProperty);

        public static void SetStatusBarStyleiOS(this BindableObject page, StatusBarStyleiOSEnum style) => page.SetValue(StatusBarStyleiOSProperty, style);
    }
}
