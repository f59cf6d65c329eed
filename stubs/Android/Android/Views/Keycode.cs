// Stands in for Android.Views.Keycode of Mono.Android.
namespace Android.Views
{
	public enum Keycode
	{
		Unknown = 0,
		Back = 4,
		VolumeUp = 24,
		VolumeDown = 25,
		Enter = 66,
		Del = 67,
	}
}
