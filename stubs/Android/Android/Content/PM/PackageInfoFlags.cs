// Stands in for Android.Content.PM.PackageInfoFlags of Mono.Android.
using System;

namespace Android.Content.PM
{
	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1,
		Permissions = 4096,
		MetaData = 128,
	}
}
