using System.Windows.Input;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// The round shutter button of the camera; a tap runs <see cref="Command"/>. The platform draws it.
	/// </summary>
	public class CameraShutterButton : View
	{
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CameraShutterButton), null);

		public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
	}
}
