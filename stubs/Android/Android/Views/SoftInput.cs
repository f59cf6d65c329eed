// Stands in for Android.Views.SoftInput of Mono.Android.
using System;

namespace Android.Views
{
	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		AdjustUnspecified = 0,
		StateUnchanged = 1,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		StateVisible = 4,
		StateAlwaysVisible = 5,
		AdjustResize = 16,
		AdjustPan = 32,
		AdjustNothing = 48,
	}
}
