// Stands in for Android.Views.GravityFlags of Mono.Android.
using System;

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		Left = 3,
		Right = 5,
		Top = 48,
		Bottom = 80,
		CenterHorizontal = 1,
		CenterVertical = 16,
		Center = 17,
		FillHorizontal = 7,
		FillVertical = 112,
		Fill = 119,
		Start = 8388611,
		End = 8388613,
	}
}
