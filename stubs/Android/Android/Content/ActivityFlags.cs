// Stands in for Android.Content.ActivityFlags of Mono.Android.
using System;

namespace Android.Content
{
	/// <summary>
	/// Only some of Android's intent flags, with Android's values.
	/// </summary>
	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 1,
		GrantWriteUriPermission = 2,
		NoHistory = 1073741824,
		SingleTop = 536870912,
		NewTask = 268435456,
		ClearTop = 67108864,
		ClearTask = 32768,
		ReorderToFront = 131072,
		NewDocument = 524288,
		ExcludeFromRecents = 8388608,
	}
}
