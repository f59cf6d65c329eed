// Stands in for Android.Graphics.Paint of Mono.Android: how something is drawn (colour, style, stroke, text size).
using System;
using Android.Runtime;

namespace Android.Graphics
{
	[Register ("android/graphics/Paint", DoNotGenerateAcw = true)]
	public class Paint : Java.Lang.Object
	{
		public Paint ()
		{
		}

		public Paint (PaintFlags flags)
		{
			Flags = flags;
		}

		public Paint (Paint paint)
		{
			Set (paint);
		}

		public void Set (Paint src)
		{
			Flags = src.Flags;
			Color = src.Color;
			StrokeWidth = src.StrokeWidth;
			StrokeJoin = src.StrokeJoin;
			StrokeCap = src.StrokeCap;
			TextSize = src.TextSize;
			Typeface = src.Typeface;
			ColorFilter = src.ColorFilter;
			style = src.style;
		}

		public PaintFlags Flags { get; set; }
		public Color Color { get; set; } = Color.Black;
		public bool AntiAlias { get => Flags.HasFlag (PaintFlags.AntiAlias); set => Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
		public bool Dither { get => Flags.HasFlag (PaintFlags.Dither); set => Flags = value ? Flags | PaintFlags.Dither : Flags & ~PaintFlags.Dither; }
		public float StrokeWidth { get; set; }
		public Join StrokeJoin { get; set; }
		public Cap StrokeCap { get; set; }
		public float TextSize { get; set; } = 12;
		public Typeface Typeface { get; set; }
		public int Alpha { get => Color.A; set => Color = new Color (Color.R, Color.G, Color.B, (byte) value); }
		public ColorFilter ColorFilter { get; set; }
		Style style = Style.Fill;

		public void SetStyle (Style style) => this.style = style;

		public Style GetStyle () => style;

		/// <summary>The bounds of the text, at about 0.55 of the text size per character and the text size high.</summary>
		public void GetTextBounds (string text, int start, int end, Rect bounds)
		{
			var count = Math.Max (0, end - start);
			// Only the text's length counts, not its characters: two characters at size 20 give
			// the bounds (0, -15, 22, 5). Android measures the real glyphs instead.
			bounds.Set (0, (int) -Math.Ceiling (TextSize * 0.75f), (int) Math.Ceiling (count * TextSize * 0.55f), (int) Math.Ceiling (TextSize * 0.25f));
		}

		/// <summary>
		/// The width is 0.55 of the text size for each character, with no glyph widths, so "abc" at
		/// size 12 measures 19.8.
		/// </summary>
		public float MeasureText (string text) => (text?.Length ?? 0) * TextSize * 0.55f;

		[Register ("android/graphics/Paint$Style", DoNotGenerateAcw = true)]
		public sealed class Style : Java.Lang.Enum
		{
			public static readonly Style Fill = new Style ("FILL");
			public static readonly Style Stroke = new Style ("STROKE");
			public static readonly Style FillAndStroke = new Style ("FILL_AND_STROKE");

			readonly string name;

			Style (string name)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
			}

			public override string ToString () => name;
		}

		[Register ("android/graphics/Paint$Join", DoNotGenerateAcw = true)]
		public sealed class Join : Java.Lang.Enum
		{
			public static readonly Join Miter = new Join ("MITER");
			public static readonly Join Round = new Join ("ROUND");
			public static readonly Join Bevel = new Join ("BEVEL");

			readonly string name;

			Join (string name)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
			}

			public override string ToString () => name;
		}

		[Register ("android/graphics/Paint$Cap", DoNotGenerateAcw = true)]
		public sealed class Cap : Java.Lang.Enum
		{
			public static readonly Cap Butt = new Cap ("BUTT");
			public static readonly Cap Round = new Cap ("ROUND");
			public static readonly Cap Square = new Cap ("SQUARE");

			readonly string name;

			Cap (string name)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
			}

			public override string ToString () => name;
		}
	}
}
