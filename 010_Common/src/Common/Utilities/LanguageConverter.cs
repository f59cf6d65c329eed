using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Utilities
{
    /// <summary>
    /// For XAML: the text of the converter parameter (or, without one, of the bound value) in the
    /// current language. For a formatted text the parameter names its keys, separated by white
    /// space: each key's text is a line of its own.
    /// </summary>
    public class LanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = parameter as string ?? value as string;
            if (key != null && targetType == typeof(FormattedString))
            {
                var text = new FormattedString();
                foreach (var part in key.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                    text.Spans.Add(new Span { Text = (text.Spans.Count > 0 ? "\n" : "") + L.T(part) });
                return text;
            }
            return key == null ? null : L.T(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
