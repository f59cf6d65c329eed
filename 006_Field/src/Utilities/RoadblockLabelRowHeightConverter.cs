/*
 * Binding converter that sizes the roadblock label row from a nullable roadblock ID; only a
 * positive ID gives the row its content height.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class RoadblockLabelRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var roadblockID = (int?)value;
            // A null, 0 or negative ID, for example -1, collapses the row to zero height.
            if (roadblockID.HasValue && roadblockID.Value > 0)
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
