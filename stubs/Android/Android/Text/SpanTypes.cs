// Stands in for Android.Text.SpanTypes of Mono.Android.
using System;

namespace Android.Text
{
	[Flags]
	public enum SpanTypes
	{
		InclusiveExclusive = 17,
		InclusiveInclusive = 18,
		ExclusiveExclusive = 33,
		ExclusiveInclusive = 34,
	}
}
