using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A toolbar item that can tell the user why it is disabled.
	/// </summary>
	public class ExtendedToolbarItem : ToolbarItem
	{
		public static readonly BindableProperty DisabledTextProperty =
			BindableProperty.Create(nameof(DisabledText), typeof(string), typeof(ExtendedToolbarItem), null);

		/// <summary>
		/// Shown by the platform when the item is tapped while disabled.
		/// </summary>
		public string DisabledText
		{
			get { return (string)GetValue(DisabledTextProperty); }
			set { SetValue(DisabledTextProperty, value); }
		}
	}
}
