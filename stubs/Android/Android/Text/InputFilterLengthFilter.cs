// Stands in for Android.Text.InputFilterLengthFilter of Mono.Android: keeps a text within a number of chars.
using System;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	[Register ("android/text/InputFilter$LengthFilter", DoNotGenerateAcw = true)]
	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter (int max)
		{
			Max = max;
		}

		public int Max { get; }

		/// <summary>
		/// Null keeps the input as it is; otherwise the part of it that still fits (empty when nothing does).
		/// </summary>
		public ICharSequence FilterFormatted (ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			var keep = Max - (dest.Length () - (dend - dstart));
			if (keep <= 0)
				return new SpannableString ("");
			if (keep >= end - start)
				return null;
			keep += start;
			if (char.IsHighSurrogate (source.CharAt (keep - 1))) {
				keep--;
				if (keep == start)
					return new SpannableString ("");
			}
			return source.SubSequenceFormatted (start, keep);
		}
	}
}
