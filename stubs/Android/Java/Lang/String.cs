// Stands in for Java.Lang.String of Mono.Android: a boxed string.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/String", DoNotGenerateAcw = true)]
	public sealed class String : Object
	{
		readonly string value;

		public String (string value)
		{
			this.value = value;
		}

		public int Length () => value.Length;

		public override string ToString () => value;

		public override bool Equals (object obj) => obj is String other && Equals (other.value, value);

		/// <summary>
		/// Hash is .NET's, unlike Mono.Android's Java hashCode.
		/// </summary>
		public override int GetHashCode () => value.GetHashCode ();
	}
}
