// Stands in for Android.Text.Layout of Mono.Android: text broken into lines of a width, with about 0.55 of the text
// size per character (no fonts are measured on this machine).
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;

namespace Android.Text
{
	[Register ("android/text/Layout", DoNotGenerateAcw = true)]
	public abstract class Layout : Java.Lang.Object
	{
		readonly List<int> lineStarts = new List<int> { 0 };
		readonly string text;

		protected Layout (string text, TextPaint paint, int width, Alignment align, float spacingMult, float spacingAdd)
		{
			this.text = text ?? "";
			Paint = paint;
			Width = width;
			// Lines break after a fixed count of characters, even inside a word, where Android
			// breaks at words; for example width 300 at text size 40 gives 300 / 22 = 13 per line.
			var perLine = Math.Max (1, (int) (width / Math.Max (1f, paint.TextSize * 0.55f)));
			var lineStart = 0;
			for (int i = 0; i < this.text.Length; i++) {
				if (this.text [i] == '\n' || i - lineStart >= perLine) {
					lineStart = this.text [i] == '\n' ? i + 1 : i;
					lineStarts.Add (lineStart);
				}
			}
			LineHeight = (int) Math.Ceiling (paint.TextSize * 1.17f * spacingMult + spacingAdd);
		}

		public TextPaint Paint { get; }
		public int Width { get; }
		public int LineCount => lineStarts.Count;
		public int Height => LineCount * LineHeight;
		int LineHeight { get; }

		public int GetLineStart (int line) => lineStarts [line];

		public int GetLineEnd (int line) => line + 1 < lineStarts.Count ? lineStarts [line + 1] : text.Length;

		public int GetLineVisibleEnd (int line)
		{
			var end = GetLineEnd (line);
			while (end > GetLineStart (line) && char.IsWhiteSpace (text [end - 1]))
				end--;
			return end;
		}

		public int GetLineForOffset (int offset)
		{
			for (int line = lineStarts.Count - 1; line >= 0; line--)
				if (offset >= lineStarts [line])
					return line;
			return 0;
		}

		public float GetPrimaryHorizontal (int offset) => (offset - GetLineStart (GetLineForOffset (offset))) * Paint.TextSize * 0.55f;

		public float GetSecondaryHorizontal (int offset) => GetPrimaryHorizontal (offset);

		public int GetLineBounds (int line, Rect bounds)
		{
			var top = line * LineHeight;
			bounds?.Set (0, top, Width, top + LineHeight);
			return top + LineHeight;
		}

		/// <summary>
		/// Draws nothing in this stub, unlike Android.
		/// </summary>
		public void Draw (Canvas canvas)
		{
		}

		[Register ("android/text/Layout$Alignment", DoNotGenerateAcw = true)]
		public sealed class Alignment : Java.Lang.Enum
		{
			public static readonly Alignment AlignNormal = new Alignment ("ALIGN_NORMAL");
			public static readonly Alignment AlignOpposite = new Alignment ("ALIGN_OPPOSITE");
			public static readonly Alignment AlignCenter = new Alignment ("ALIGN_CENTER");

			readonly string name;

			Alignment (string name)
				: base (PeerTable.NewHandle (), JniHandleOwnership.DoNotTransfer)
			{
				this.name = name;
			}

			public override string ToString () => name;
		}
	}
}
