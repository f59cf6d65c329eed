/*
 * Turns a deadline string into display text: "Friday" becomes the localized word for Deadline, a
 * colon and "Friday", while null, blank or "-" becomes an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Common.Utilities;
using static Common.Utilities.L;

namespace Field.Converters
{
    public class TaskDeadlineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value makes this cast throw.
            var content = (string)value;
            return string.IsNullOrWhiteSpace(content) || string.Equals(content, "-") ? "" : string.Format("{0}: {1}", T("Deadline"), content);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so the converter works only in one-way bindings.
            throw new NotImplementedException();
        }
    }
}
