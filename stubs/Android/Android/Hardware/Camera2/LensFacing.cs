// Stands in for Android.Hardware.Camera2.LensFacing of Mono.Android.
namespace Android.Hardware.Camera2
{
	public enum LensFacing
	{
		Front = 0,
		Back = 1,
		External = 2,
	}
}
