/*
 * Shows an icon inside a 56-unit Frame whose corner radius of 28, half its size, makes it a
 * circle. Source and NormalColor are written straight to the icon and the frame by their change
 * callbacks. RippleColor and Command have no callbacks and are read only when the button is
 * tapped.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A round action button floating over the content, with an icon; a tap runs
	/// <see cref="Command"/>.
	/// </summary>
	public class FloatingActionButton : ContentView
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(FloatingActionButton), null, propertyChanged: (b, o, n) => ((FloatingActionButton)b).Icon.Source = (ImageSource)n);
		public static readonly BindableProperty NormalColorProperty = BindableProperty.Create(nameof(NormalColor), typeof(Color), typeof(FloatingActionButton), Color.Default, propertyChanged: (b, o, n) => ((FloatingActionButton)b).Circle.BackgroundColor = (Color)n);
		public static readonly BindableProperty RippleColorProperty = BindableProperty.Create(nameof(RippleColor), typeof(Color), typeof(FloatingActionButton), Color.Default);
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FloatingActionButton), null);

		readonly Frame Circle;
		readonly Image Icon;

		public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
		public Color NormalColor { get { return (Color)GetValue(NormalColorProperty); } set { SetValue(NormalColorProperty, value); } }

		/// <summary>
		/// The colour the button flashes while pressed.
		/// </summary>
		public Color RippleColor { get { return (Color)GetValue(RippleColorProperty); } set { SetValue(RippleColorProperty, value); } }

		public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }

		public FloatingActionButton()
		{
			Icon = new Image { WidthRequest = 24, HeightRequest = 24, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
			Circle = new Frame { Padding = 0, WidthRequest = 56, HeightRequest = 56, CornerRadius = 28, HasShadow = true, Content = Icon };
			Circle.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
			Content = Circle;
		}

		/// <summary>
		/// The command runs first. Then, if RippleColor is anything but Color.Default, the circle
		/// shows that colour for 150 ms and returns to NormalColor; with RippleColor left at
		/// Color.Default there is no flash. Because the method is async void, the delay doesn't
		/// hold up the tap handler.
		/// </summary>
		async void OnTapped()
		{
			if (Command?.CanExecute(null) ?? false)
				Command.Execute(null);

			if (RippleColor != Color.Default)
			{
				Circle.BackgroundColor = RippleColor;
				await System.Threading.Tasks.Task.Delay(150);
				Circle.BackgroundColor = NormalColor;
			}
		}
	}
}
