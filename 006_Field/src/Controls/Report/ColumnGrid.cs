/*
 * Grid layouts for report rows, all with a white background and padding of 10. SingleColumnGrid
 * has two columns whose values depend on ReportView.IsNarrowDevice. DoubleColumnGrid has four
 * columns that alternate between content-sized and equal-share proportional columns.
 */
using Common.Utilities;
using Xamarin.Forms;

namespace Field.Controls.Report
{
    public class ColumnGrid : Grid
    {
        public ColumnGrid()
        {
            BackgroundColor = CalbedexColors.White;
            Padding = 10;
        }
    }

    public class SingleColumnGrid : ColumnGrid
    {
        public SingleColumnGrid()
        {
            // Under GridUnitType.Auto the column sizes to its content and the number is not used.
            // The second column is the only star column, so it takes all remaining width whether
            // its value is 0.5 or 0.7.
            ColumnDefinitions.Add(new ColumnDefinition() {Width = new GridLength(ReportView.IsNarrowDevice ? 0.5 : 0.3, GridUnitType.Auto) });
            ColumnDefinitions.Add(new ColumnDefinition() {Width = new GridLength(ReportView.IsNarrowDevice ? 0.5 : 0.7, GridUnitType.Star)});
        }
    }

    public class DoubleColumnGrid : ColumnGrid
    {
        public DoubleColumnGrid()
        {
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            // The two 0.5-star columns split whatever width the two auto columns leave, half each.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });
        }
    }
}
