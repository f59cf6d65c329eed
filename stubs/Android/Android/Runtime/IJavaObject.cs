// Stands in for Android.Runtime.IJavaObject of Mono.Android.
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}
}
