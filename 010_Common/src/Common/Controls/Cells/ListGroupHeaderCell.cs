using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls.Cells
{
	/// <summary>
	/// The header of a group in a grouped list: the group's name. In a popup,
	/// <see cref="PopupPercentWidth"/> is the popup's width in percent, so the header fits it.
	/// </summary>
	public class ListGroupHeaderCell : ViewCell
	{
		public static readonly BindableProperty PopupPercentWidthProperty =
			BindableProperty.Create(nameof(PopupPercentWidth), typeof(double), typeof(ListGroupHeaderCell), 100d);

		public double PopupPercentWidth { get { return (double)GetValue(PopupPercentWidthProperty); } set { SetValue(PopupPercentWidthProperty, value); } }

		public ListGroupHeaderCell()
		{
			var label = new Label { FontSize = 13, FontAttributes = FontAttributes.Bold, TextColor = CalbedexColors.Gray, VerticalTextAlignment = TextAlignment.End };
			label.SetBinding(Label.TextProperty, "Name");
			View = new StackLayout { Padding = new Thickness(15, 15, 15, 5), BackgroundColor = CalbedexColors.ListHeaderCellBackground, Children = { label } };
		}
	}
}
