// Stands in for XamForms.Controls.Droid's Calendar, which registers the Android renderers at start-up.
namespace XamForms.Controls.Droid
{
    public static class Calendar
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }
}
