// Stands in for Android.Runtime.Extensions.JavaCast / Java.Interop.JavaObjectExtensions of Mono.Android.
using System;
using Android.Runtime;

namespace Java.Interop
{
	public static class JavaObjectExtensions
	{
		public static TResult JavaCast<TResult> (this IJavaObject instance)
			where TResult : class, IJavaObject
		{
			if (instance == null)
				return null;
			if (instance is TResult result)
				return result;
			// Only a managed type test; Mono.Android would instead wrap an object whose Java class
			// fits.
			throw new InvalidCastException ($"Unable to convert instance of type '{instance.GetType ()}' to type '{typeof (TResult)}'.");
		}
	}
}
