// Stands in for Android.Views.Axis of Mono.Android.
namespace Android.Views
{
	public enum Axis
	{
		X = 0,
		Y = 1,
		Pressure = 2,
		Size = 3,
	}
}
