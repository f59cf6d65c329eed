/*
 * Binding converter that gives a message label row its content height when the bound text has any
 * non-whitespace characters.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class MessageLabelRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!string.IsNullOrWhiteSpace((string)value))
            {
                return GridLength.Auto;
            }
            // Null, empty or whitespace-only text collapses the row to 0.
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
