// Stands in for Java.Lang.Long of Mono.Android: a boxed long.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Extends Object here; in Mono.Android, Long extends Number.
	/// </summary>
	[Register ("java/lang/Long", DoNotGenerateAcw = true)]
	public sealed class Long : Object
	{
		readonly long value;

		public Long (long value)
		{
			this.value = value;
		}

		public long LongValue () => value;

		public override string ToString () => value.ToString (System.Globalization.CultureInfo.InvariantCulture);

		public override bool Equals (object obj) => obj is Long other && Equals (other.value, value);

		public override int GetHashCode () => value.GetHashCode ();
	}
}
