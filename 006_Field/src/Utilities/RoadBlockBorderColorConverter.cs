/*
 * Binding converter that draws a red border when the bound bool is true and a transparent one
 * otherwise; a null or non-bool value throws on the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class RoadBlockBorderColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var showBorder = (bool) value;

            return showBorder ? Color.Red : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
