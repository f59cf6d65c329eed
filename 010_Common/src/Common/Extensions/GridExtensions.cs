using Xamarin.Forms;

namespace Common.Extensions
{
    public static class GridExtensions
    {
        /// <summary>
        /// Adds the view to the grid at the row and column (the first cell by default), spanning as given.
        /// </summary>
        public static void AddChild(this Grid grid, View view, int row = 0, int column = 0, int rowSpan = 1, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetRowSpan(view, rowSpan);
            Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
        }
    }
}
