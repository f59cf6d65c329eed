// Stands in for Android.Views.MotionEventActions of Mono.Android.
using System;

namespace Android.Views
{
	[Flags]
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		Mask = 255,
	}
}
