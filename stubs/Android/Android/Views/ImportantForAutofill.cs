// Stands in for Android.Views.ImportantForAutofill of Mono.Android.
using System;

namespace Android.Views
{
	[Flags]
	public enum ImportantForAutofill
	{
		Auto = 0,
		Yes = 1,
		No = 2,
		YesExcludeDescendants = 4,
		NoExcludeDescendants = 8,
	}
}
