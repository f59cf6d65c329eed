// Stands in for Java.Lang.Float of Mono.Android: a boxed float.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Float", DoNotGenerateAcw = true)]
	public sealed class Float : Object
	{
		readonly float value;

		public Float (float value)
		{
			this.value = value;
		}

		public float FloatValue () => value;

		/// <summary>
		/// Gives 1 for 1.0f, where Java's Float.toString gives 1.0.
		/// </summary>
		public override string ToString () => value.ToString (System.Globalization.CultureInfo.InvariantCulture);

		public override bool Equals (object obj) => obj is Float other && Equals (other.value, value);

		public override int GetHashCode () => value.GetHashCode ();
	}
}
