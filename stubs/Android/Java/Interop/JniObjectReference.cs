// Stands in for Java.Interop.JniObjectReference: a JNI reference, here a handle of the stand-in's reference table.
using System;

namespace Java.Interop
{
	public struct JniObjectReference : IEquatable<JniObjectReference>
	{
		public JniObjectReference (IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; }

		public bool IsValid => Handle != IntPtr.Zero;

		public bool Equals (JniObjectReference other) => Handle == other.Handle;

		public override bool Equals (object obj) => obj is JniObjectReference other && Equals (other);

		public override int GetHashCode () => Handle.GetHashCode ();

		public static bool operator == (JniObjectReference lhs, JniObjectReference rhs) => lhs.Handle == rhs.Handle;

		public static bool operator != (JniObjectReference lhs, JniObjectReference rhs) => lhs.Handle != rhs.Handle;
	}
}
