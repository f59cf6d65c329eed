using Common.Extensions;
using Xamarin.Forms;

namespace Common.Controls.Cells
{
	/// <summary>
	/// A tree row with icon, detail, accessory, selection and a right button; the platform draws it
	/// from its node (the binding context) and these values. A tap on the row is the list's (its page
	/// clicks the node); only the right button clicks the node itself.
	/// </summary>
	public class ExtendedTreeViewCell : ViewCell
	{
		public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(ExtendedTreeViewCell), null);
		public static readonly BindableProperty AccessoryProperty = BindableProperty.Create(nameof(Accessory), typeof(AccessoryType), typeof(ExtendedTreeViewCell), AccessoryType.None);
		public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ExtendedTreeViewCell), false);
		public static readonly BindableProperty IsRightButtonEnabledProperty = BindableProperty.Create(nameof(IsRightButtonEnabled), typeof(bool), typeof(ExtendedTreeViewCell), false);

		public string Detail { get { return (string)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
		public AccessoryType Accessory { get { return (AccessoryType)GetValue(AccessoryProperty); } set { SetValue(AccessoryProperty, value); } }
		public bool IsSelected { get { return (bool)GetValue(IsSelectedProperty); } set { SetValue(IsSelectedProperty, value); } }
		public bool IsRightButtonEnabled { get { return (bool)GetValue(IsRightButtonEnabledProperty); } set { SetValue(IsRightButtonEnabledProperty, value); } }

		public ExtendedTreeViewCell()
		{
			var title = new Label { VerticalTextAlignment = TextAlignment.Center };
			title.SetBinding(Label.TextProperty, nameof(Tree.TreeNode.Title));
			var detail = new Label { FontSize = 12 };
			detail.SetBinding(Label.TextProperty, new Binding(nameof(Detail), source: this));
			View = new StackLayout { Padding = new Thickness(15, 8), Spacing = 2, Children = { title, detail } };
		}
	}
}
