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
		/// Bound one way and handed on to the item's IsEnabled (MenuItem's own property binds one way to source).
		/// </summary>
		public static new readonly BindableProperty IsEnabledProperty =
			BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(ExtendedToolbarItem), true,
				propertyChanged: (b, o, n) => ((MenuItem)b).IsEnabled = (bool)n, defaultValueCreator: b => ((MenuItem)b).IsEnabled);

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
