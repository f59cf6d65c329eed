// Stands in for Android.Text.SpannableString of Mono.Android: text with the spans set on it.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	[Register ("android/text/SpannableString", DoNotGenerateAcw = true)]
	public class SpannableString : Java.Lang.Object, ISpanned
	{
		readonly string text;
		readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> spans = new List<(Java.Lang.Object, int, int, SpanTypes)> ();

		public SpannableString (string source)
		{
			text = source ?? "";
		}

		public SpannableString (ICharSequence source)
			: this (source?.ToString ())
		{
		}

		public char CharAt (int index) => text [index];
		public int Length () => text.Length;
		/// <summary>
		/// Spans are not carried into the new string here, where Android copies those that overlap
		/// the range.
		/// </summary>
		public ICharSequence SubSequenceFormatted (int start, int end) => new SpannableString (text.Substring (start, end - start));
		public override string ToString () => text;

		public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			// Throws .NET's IndexOutOfRangeException here, where Mono.Android raises
			// Java.Lang.IndexOutOfBoundsException.
			if (start < 0 || end > text.Length || start > end)
				throw new IndexOutOfRangeException ($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
			spans.Add ((what, start, end, flags));
		}

		public int SpanCount => spans.Count;

		/// <summary>The first offset after start and up to limit where a span of the kind begins or ends; limit if none.</summary>
		public int NextSpanTransition (int start, int limit, Java.Lang.Class type)
		{
			var next = limit;
			foreach (var span in spans) {
				if (type != null && !type.IsInstance (span.What))
					continue;
				if (span.Start > start && span.Start < next)
					next = span.Start;
				if (span.End > start && span.End < next)
					next = span.End;
			}
			return next;
		}

		public Java.Lang.Object [] GetSpans (int queryStart, int queryEnd, Java.Lang.Class kind)
		{
			var found = new List<Java.Lang.Object> ();
			foreach (var span in spans)
				if ((kind == null || kind.IsInstance (span.What)) && span.Start < queryEnd && span.End > queryStart)
					found.Add (span.What);
			return found.ToArray ();
		}

		public IEnumerator<char> GetEnumerator () => text.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => text.GetEnumerator ();
	}
}
