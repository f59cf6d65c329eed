/*
 * Declares a plain view that only carries values for a borderless button: an image source, a text,
 * a text colour that defaults to black, and a command. No property has a change callback, and
 * nothing here lays out children or invokes Command. Drawing and tapping are left to the platform
 * side that reads these properties.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A button without border or background: an icon, a text, or both; a tap runs
	/// <see cref="Command"/>. The platform draws it.
	/// </summary>
	public class BorderlessImageButton : View
	{
		public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(BorderlessImageButton), null);
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(BorderlessImageButton), null);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(BorderlessImageButton), Color.Black);
		/// <summary>
		/// The property is typed as ICommand, so any command implementation can be bound to it.
		/// </summary>
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BorderlessImageButton), null);

		public ImageSource Image { get { return (ImageSource)GetValue(ImageProperty); } set { SetValue(ImageProperty, value); } }
		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
		public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
		public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
	}
}
