// Stands in for Android.Graphics.Color of Mono.Android: an ARGB colour.
using System;

namespace Android.Graphics
{
	public struct Color : IEquatable<Color>
	{
		public static readonly Color Transparent = new Color (0, 0, 0, 0);
		public static readonly Color Black = new Color (0, 0, 0);
		public static readonly Color White = new Color (255, 255, 255);
		public static readonly Color Red = new Color (255, 0, 0);
		public static readonly Color Green = new Color (0, 255, 0);
		public static readonly Color Blue = new Color (0, 0, 255);
		public static readonly Color Gray = new Color (128, 128, 128);
		public static readonly Color DarkGray = new Color (169, 169, 169);
		public static readonly Color LightGray = new Color (211, 211, 211);
		public static readonly Color Yellow = new Color (255, 255, 0);
		public static readonly Color Orange = new Color (255, 165, 0);

		readonly int argb;

		public Color (int argb)
		{
			this.argb = argb;
		}

		public Color (byte r, byte g, byte b)
			: this (r, g, b, (byte) 255)
		{
		}

		public Color (byte r, byte g, byte b, byte a)
		{
			argb = (a << 24) | (r << 16) | (g << 8) | b;
		}

		public Color (int r, int g, int b)
			: this ((byte) r, (byte) g, (byte) b)
		{
		}

		public Color (int r, int g, int b, int a)
			: this ((byte) r, (byte) g, (byte) b, (byte) a)
		{
		}

		public byte A { get => (byte) (argb >> 24); }
		public byte R { get => (byte) (argb >> 16); }
		public byte G { get => (byte) (argb >> 8); }
		public byte B { get => (byte) argb; }

		public int ToArgb () => argb;

		public static Color Argb (int alpha, int red, int green, int blue) => new Color (red, green, blue, alpha);
		public static Color Rgb (int red, int green, int blue) => new Color (red, green, blue);
		public static int GetAlphaComponent (int color) => (color >> 24) & 0xff;
		public static int GetRedComponent (int color) => (color >> 16) & 0xff;
		public static int GetGreenComponent (int color) => (color >> 8) & 0xff;
		public static int GetBlueComponent (int color) => color & 0xff;

		/// <summary>Reads "#RRGGBB" or "#AARRGGBB".</summary>
		public static Color ParseColor (string colorString)
		{
			// Only the two hex forms are read: names Android's parseColor accepts, such as "red"
			// or "gray", throw here, and bad hex digits throw FormatException from Convert.
			if (string.IsNullOrEmpty (colorString) || colorString [0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
				throw new ArgumentException ("Unknown color");
			var value = Convert.ToUInt32 (colorString.Substring (1), 16);
			if (colorString.Length == 7)
				value |= 0xff000000;
			return new Color (unchecked ((int) value));
		}

		public bool Equals (Color other) => other.argb == argb;
		public override bool Equals (object obj) => obj is Color other && Equals (other);
		public override int GetHashCode () => argb;
		public static bool operator == (Color a, Color b) => a.argb == b.argb;
		public static bool operator != (Color a, Color b) => a.argb != b.argb;
		public static implicit operator int (Color color) => color.argb;
		public override string ToString () => $"Color [A={A}, R={R}, G={G}, B={B}]";
	}
}
