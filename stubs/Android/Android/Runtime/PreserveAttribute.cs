// Stands in for Android.Runtime.PreserveAttribute of Mono.Android (keeps a member from the linker).
using System;

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
		public bool Conditional;
	}
}
