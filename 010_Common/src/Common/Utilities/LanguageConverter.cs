using System;
using System.Globalization;
using Xamarin.Forms;

namespace Common.Utilities
{
    /// <summary>
    /// For XAML: the text of the converter parameter (or, without one, of the bound value) in the
    /// current language.
    /// </summary>
    public class LanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = parameter as string ?? value as string;
            return key == null ? null : L.T(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
