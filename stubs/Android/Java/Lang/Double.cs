// Stands in for Java.Lang.Double of Mono.Android: a boxed double.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Double", DoNotGenerateAcw = true)]
	public sealed class Double : Object
	{
		readonly double value;

		public Double (double value)
		{
			this.value = value;
		}

		public double DoubleValue () => value;

		/// <summary>
		/// Gives 1 for 1.0, where Java's Double.toString gives 1.0.
		/// </summary>
		public override string ToString () => value.ToString (System.Globalization.CultureInfo.InvariantCulture);

		public override bool Equals (object obj) => obj is Double other && Equals (other.value, value);

		public override int GetHashCode () => value.GetHashCode ();
	}
}
