// Stands in for Android.Views.FeedbackFlags of Mono.Android.
using System;

namespace Android.Views
{
	[Flags]
	public enum FeedbackFlags
	{
		IgnoreViewSetting = 1,
		IgnoreGlobalSetting = 2,
	}
}
