// Stands in for Android.Views.WindowManagerFlags of Mono.Android.
using System;

namespace Android.Views
{
	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 128,
		Fullscreen = 1024,
		ForceNotFullscreen = 2048,
		Secure = 8192,
		LayoutNoLimits = 512,
		TranslucentStatus = 67108864,
		DrawsSystemBarBackgrounds = -2147483648,
	}
}
