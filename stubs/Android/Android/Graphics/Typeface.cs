// Stands in for Android.Graphics.Typeface of Mono.Android: a font family with its style.
using System;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/Typeface", DoNotGenerateAcw = true)]
	public class Typeface : Java.Lang.Object
	{
		public static readonly Typeface Default = new Typeface ("sans-serif", TypefaceStyle.Normal);
		public static readonly Typeface DefaultBold = new Typeface ("sans-serif", TypefaceStyle.Bold);
		public static readonly Typeface SansSerif = Default;
		public static readonly Typeface Serif = new Typeface ("serif", TypefaceStyle.Normal);
		public static readonly Typeface Monospace = new Typeface ("monospace", TypefaceStyle.Normal);

		Typeface (string family, TypefaceStyle style)
		{
			Family = family;
			Style = style;
		}

		public string Family { get; }
		public TypefaceStyle Style { get; }
		public bool IsBold => Style.HasFlag (TypefaceStyle.Bold);
		public bool IsItalic => Style.HasFlag (TypefaceStyle.Italic);

		public static Typeface Create (string familyName, TypefaceStyle style) => new Typeface (familyName ?? "sans-serif", style);

		public static Typeface Create (Typeface family, TypefaceStyle style) => new Typeface (family?.Family ?? "sans-serif", style);

		public static Typeface DefaultFromStyle (TypefaceStyle style) => new Typeface ("sans-serif", style);

		/// <summary>
		/// This and CreateFromAsset read no font: the family is the file name without its extension
		/// ("fonts/title.ttf" gives "title"), and a missing file throws nothing, unlike Android.
		/// </summary>
		public static Typeface CreateFromFile (string path) => new Typeface (System.IO.Path.GetFileNameWithoutExtension (path), TypefaceStyle.Normal);

		public static Typeface CreateFromAsset (AssetManager mgr, string path) => new Typeface (System.IO.Path.GetFileNameWithoutExtension (path), TypefaceStyle.Normal);
	}
}
