// Stands in for Android.Views.InputMethods.HideSoftInputFlags of Mono.Android.
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2,
	}
}
