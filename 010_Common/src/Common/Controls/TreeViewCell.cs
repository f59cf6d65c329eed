using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The default row of a tree view: its <see cref="Tree.TreeNode"/> binding context is drawn with
	/// its indent, expander and title by the platform.
	/// </summary>
	public class TreeViewCell : ViewCell
	{
		public TreeViewCell()
		{
			var title = new Label { VerticalTextAlignment = TextAlignment.Center };
			title.SetBinding(Label.TextProperty, nameof(Tree.TreeNode.Title));
			var layout = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(15, 10), Children = { title } };
			layout.SetBinding(Layout.PaddingProperty, new Binding(nameof(Tree.TreeNode.IndentWidth), converter: new IndentConverter()));
			View = layout;
		}

		class IndentConverter : IValueConverter
		{
			public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return new Thickness(15 + (value is double indent ? indent : 0), 10, 15, 10);
			}

			public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				return null;
			}
		}
	}
}
