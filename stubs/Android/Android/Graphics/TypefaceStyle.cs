// Stands in for Android.Graphics.TypefaceStyle of Mono.Android.
using System;

namespace Android.Graphics
{
	[Flags]
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}
}
