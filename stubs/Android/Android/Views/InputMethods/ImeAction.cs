// Stands in for Android.Views.InputMethods.ImeAction of Mono.Android.
using System;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ImeAction
	{
		ImeNull = 0,
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
		Previous = 7,
	}
}
