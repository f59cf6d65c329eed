// Stands in for Java.Lang.Boolean of Mono.Android: a boxed bool.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Boolean", DoNotGenerateAcw = true)]
	public sealed class Boolean : Object
	{
		readonly bool value;

		public Boolean (bool value)
		{
			this.value = value;
		}

		public bool BooleanValue () => value;

		public override string ToString () => value ? "true" : "false";

		public override bool Equals (object obj) => obj is Boolean other && Equals (other.value, value);

		/// <summary>
		/// Hashes to 1 or 0, unlike Java's 1231 or 1237.
		/// </summary>
		public override int GetHashCode () => value.GetHashCode ();
	}
}
