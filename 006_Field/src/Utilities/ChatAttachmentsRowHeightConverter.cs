/*
 * Binding converter that sizes a grid row for chat attachments: the row takes its content height
 * when the bound file list has entries, and zero height, which hides it, otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Field.Service;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class ChatAttachmentsRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null list falls through to zero height; a value of any other type makes the cast
            // throw.
            var files = (List<APP_ActivityFile>) value;
            if (files != null && files.Count > 0)
            {
                return GridLength.Auto;
            }
            return new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
