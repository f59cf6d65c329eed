// Stands in for Java.Lang.Integer of Mono.Android: a boxed int.
using System;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Extends Object here; in Mono.Android, Integer extends Number.
	/// </summary>
	[Register ("java/lang/Integer", DoNotGenerateAcw = true)]
	public sealed class Integer : Object
	{
		readonly int value;

		public Integer (int value)
		{
			this.value = value;
		}

		public int IntValue () => value;

		public static explicit operator int (Integer value) => value.value;

		public override string ToString () => value.ToString (System.Globalization.CultureInfo.InvariantCulture);

		public override bool Equals (object obj) => obj is Integer other && Equals (other.value, value);

		public override int GetHashCode () => value.GetHashCode ();
	}
}
