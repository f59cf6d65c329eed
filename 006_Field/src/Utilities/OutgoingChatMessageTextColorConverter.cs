/*
 * Binding converter for outgoing chat message text: gray on a roadblock background and white
 * otherwise, matching the roadblock or green backgrounds from ChatMessageBackgroundColorConverter.
 */
using System;
using System.Globalization;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class OutgoingChatMessageTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isRoadBlockBackground = (bool) value;
            return isRoadBlockBackground ? CalbedexColors.Gray : CalbedexColors.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
