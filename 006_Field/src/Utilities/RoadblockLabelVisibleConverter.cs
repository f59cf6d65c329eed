/*
 * Binding converter that shows the roadblock label only for a positive roadblock ID. It uses the
 * same test as RoadblockLabelRowHeightConverter, so the label and its row appear together.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class RoadblockLabelVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var roadblockID = (int?) value;
            return roadblockID.HasValue && roadblockID.Value > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
