// Stands in for Android.Text.Method.DigitsKeyListener of Mono.Android: accepts only the given characters.
using Android.Runtime;

namespace Android.Text.Method
{
	[Register ("android/text/method/DigitsKeyListener", DoNotGenerateAcw = true)]
	public class DigitsKeyListener : Java.Lang.Object, IKeyListener
	{
		DigitsKeyListener (string accepted, InputTypes inputType)
		{
			Accepted = accepted;
			InputType = inputType;
		}

		public string Accepted { get; }

		public InputTypes InputType { get; }

		/// <summary>
		/// Always flags signed decimal input; Android's listener made from a string sets neither
		/// flag.
		/// </summary>
		public static DigitsKeyListener GetInstance (string accepted) => new DigitsKeyListener (accepted, InputTypes.ClassNumber | InputTypes.NumberFlagSigned | InputTypes.NumberFlagDecimal);

		public static DigitsKeyListener GetInstance (bool sign, bool @decimal) =>
			new DigitsKeyListener ("0123456789" + (sign ? "-+" : "") + (@decimal ? "." : ""), InputTypes.ClassNumber | (sign ? InputTypes.NumberFlagSigned : 0) | (@decimal ? InputTypes.NumberFlagDecimal : 0));

		public bool Accepts (char c) => Accepted.IndexOf (c) >= 0;
	}
}
