/*
 * Extends Label with a font name and four flags, each stored through its own BindableProperty with
 * a default of null or false.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A label with a named font, underline or strike-through, small caps on iOS, or drawn in a
	/// circle.
	/// </summary>
	public class ExtendedLabel : Label
	{
		/// <summary>
		/// None of these properties has a change callback, so setting one only stores the value on
		/// the label; nothing in this class reads them to change how the label looks.
		/// </summary>
		public static readonly BindableProperty FontNameProperty = BindableProperty.Create(nameof(FontName), typeof(string), typeof(ExtendedLabel), null);
		public static readonly BindableProperty IsUnderlineProperty = BindableProperty.Create(nameof(IsUnderline), typeof(bool), typeof(ExtendedLabel), false);
		public static readonly BindableProperty IsStrikeThroughProperty = BindableProperty.Create(nameof(IsStrikeThrough), typeof(bool), typeof(ExtendedLabel), false);
		public static readonly BindableProperty IsCircularProperty = BindableProperty.Create(nameof(IsCircular), typeof(bool), typeof(ExtendedLabel), false);
		public static readonly BindableProperty IsSmallCapsiOSProperty = BindableProperty.Create(nameof(IsSmallCapsiOS), typeof(bool), typeof(ExtendedLabel), false);

		public string FontName { get { return (string)GetValue(FontNameProperty); } set { SetValue(FontNameProperty, value); } }
		public bool IsUnderline { get { return (bool)GetValue(IsUnderlineProperty); } set { SetValue(IsUnderlineProperty, value); } }
		public bool IsStrikeThrough { get { return (bool)GetValue(IsStrikeThroughProperty); } set { SetValue(IsStrikeThroughProperty, value); } }
		public bool IsCircular { get { return (bool)GetValue(IsCircularProperty); } set { SetValue(IsCircularProperty, value); } }
		public bool IsSmallCapsiOS { get { return (bool)GetValue(IsSmallCapsiOSProperty); } set { SetValue(IsSmallCapsiOSProperty, value); } }
	}
}
