/*
 * Two attached bool properties whose change handlers set native Entry options directly. The Get
 * and Set pairs let XAML attach them to any bindable object, but only an Entry is ever changed.
 */
using Xamarin.Forms;

namespace Common.Extensions
{
    /// <summary>
    /// Attached properties the entry renderers read.
    /// </summary>
    public static class EntryExtensions
    {
        /// <summary>
        /// Only a change to true does anything: it turns off spell check and text prediction, and
        /// setting false later leaves both off.
        /// </summary>
        public static readonly BindableProperty DisableAutoCorrectProperty =
            BindableProperty.CreateAttached("DisableAutoCorrect", typeof(bool), typeof(EntryExtensions), false,
                propertyChanged: (b, o, n) =>
                {
                    if (b is Entry entry && (bool)n)
                        entry.IsSpellCheckEnabled = entry.IsTextPredictionEnabled = false;
                });

        /// <summary>
        /// True shows the clear button while editing, and false hides it. The handler runs only on
        /// a change of value, so the entry keeps its own setting until the property is first set to
        /// true.
        /// </summary>
        public static readonly BindableProperty ShowClearButtonProperty =
            BindableProperty.CreateAttached("ShowClearButton", typeof(bool), typeof(EntryExtensions), false,
                propertyChanged: (b, o, n) =>
                {
                    if (b is Entry entry)
                        entry.ClearButtonVisibility = (bool)n ? ClearButtonVisibility.WhileEditing : ClearButtonVisibility.Never;
                });

        public static bool GetDisableAutoCorrect(BindableObject view) => (bool)view.GetValue(DisableAutoCorrectProperty);

        public static void SetDisableAutoCorrect(BindableObject view, bool value) => view.SetValue(DisableAutoCorrectProperty, value);

        public static bool GetShowClearButton(BindableObject view) => (bool)view.GetValue(ShowClearButtonProperty);

        public static void SetShowClearButton(BindableObject view, bool value) => view.SetValue(ShowClearButtonProperty, value);
    }
}
