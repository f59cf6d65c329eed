// Stands in for Android.App.PendingIntentFlags of Mono.Android.
using System;

namespace Android.App
{
	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 1073741824,
		NoCreate = 536870912,
		CancelCurrent = 268435456,
		UpdateCurrent = 134217728,
		Immutable = 67108864,
		Mutable = 33554432,
	}
}
