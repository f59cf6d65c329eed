using Xamarin.Forms;

namespace Common.Extensions
{
    /// <summary>
    /// Attached properties the image renderers read: a tint colour for the image's pixels, and a
    /// spinning animation (busy indicators).
    /// </summary>
    public static class ImageExtensions
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(ImageExtensions), Color.Default);

        public static readonly BindableProperty RotateProperty =
            BindableProperty.CreateAttached("Rotate", typeof(bool), typeof(ImageExtensions), false);

        public static Color GetTintColor(this BindableObject view) => (Color)view.GetValue(TintColorProperty);

        public static void SetTintColor(this BindableObject view, Color color) => view.SetValue(TintColorProperty, color);

        public static bool GetRotate(this BindableObject view) => (bool)view.GetValue(RotateProperty);

        public static void SetRotate(this BindableObject view, bool rotate) => view.SetValue(RotateProperty, rotate);
    }
}
