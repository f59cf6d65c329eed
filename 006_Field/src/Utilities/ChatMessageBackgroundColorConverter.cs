/*
 * Binding converter that chooses a chat message background from a bool roadblock flag and the
 * converter parameter. A roadblock always gets the roadblock background; otherwise incoming
 * messages are the lightest gray and outgoing ones green.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Common.Utilities;
using Xamarin.Forms;

namespace Field.Utilities
{
    [SuppressMessage("ReSharper", "CA1501", Justification = "Reduce LogNumber.")]
    public class ChatMessageBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueParameter = (string)parameter;
            // The bound value must be a bool; a null or a value of another type throws on the
            // cast.
            var isShowingRoadBlockBackground = (bool) value;

            // Only the exact text IncomingMessage selects the incoming colors. Any other
            // parameter, including null, gets the outgoing green.
            if (valueParameter == "IncomingMessage")
            {
                return isShowingRoadBlockBackground
                    ? CalbedexColors.ActivityRoadblockBackground
                    : CalbedexColors.GrayLightest;
            }

            return isShowingRoadBlockBackground
                ? CalbedexColors.ActivityRoadblockBackground
                : CalbedexColors.CalbedexGreen;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
