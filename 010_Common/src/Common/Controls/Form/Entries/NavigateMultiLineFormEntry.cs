using System;
using Common.Extensions;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A navigating row whose value is formatted text over several lines; with a fourth name the
	/// required state follows a view model property too.
	/// </summary>
	public class NavigateMultiLineFormEntry : FormEntry<FormattedString>
	{
		public Action Clicked { get; set; }
		public Color TextColor { get; set; } = Color.Black;

		public NavigateMultiLineFormEntry()
		{
			CellAccessory = AccessoryType.DisclosureIndicator;
		}

		public NavigateMultiLineFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null, string isRequiredPropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
			CellAccessory = AccessoryType.DisclosureIndicator;
			if (!string.IsNullOrEmpty(isRequiredPropertyName))
			{
				SetBinding(IsRequiredProperty, new Binding(isRequiredPropertyName, BindingMode.OneWay));
			}
		}
	}
}
