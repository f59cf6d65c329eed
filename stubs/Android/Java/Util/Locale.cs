// Stands in for Java.Util.Locale of Mono.Android: the locale of this process.
using System.Globalization;
using Android.Runtime;

namespace Java.Util
{
	[Register ("java/util/Locale", DoNotGenerateAcw = true)]
	public sealed class Locale : Java.Lang.Object
	{
		readonly CultureInfo culture;

		Locale (CultureInfo culture)
		{
			this.culture = culture;
		}

		public static Locale Default => new Locale (CultureInfo.CurrentCulture);

		public string Language => culture.TwoLetterISOLanguageName;

		/// <summary>
		/// Takes all after the first '-', so zh-Hans-CN gives Hans-CN, not Java's CN.
		/// </summary>
		public string Country => culture.Name.Contains ("-") ? culture.Name.Substring (culture.Name.IndexOf ('-') + 1) : "";

		public string DisplayName => culture.DisplayName;

		public string ToLanguageTag () => culture.Name.Length == 0 ? "und" : culture.Name;

		public override string ToString () => culture.Name.Replace ('-', '_');
	}
}
