// Stands in for Xamarin.Forms.Platform.Android.FormattedStringExtensions: a Forms FormattedString as
// Android spannable text (the spans' texts joined, each coloured with its own or the default colour).
using System.Text;
using Android.Text;
using Android.Text.Style;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
	public static class FormattedStringExtensions
	{
		public static SpannableString ToAttributed (this FormattedString formattedString, Font defaultFont, Color defaultForegroundColor, TextView textView)
		{
			if (formattedString == null)
				return null;

			var builder = new StringBuilder ();
			foreach (var span in formattedString.Spans)
				builder.Append (span.Text ?? "");

			var spannable = new SpannableString (builder.ToString ());
			var start = 0;
			foreach (var span in formattedString.Spans) {
				var end = start + (span.Text ?? "").Length;
				var color = span.TextColor.IsDefault ? defaultForegroundColor : span.TextColor;
				if (end > start && !color.IsDefault)
					spannable.SetSpan (new ForegroundColorSpan (color.ToAndroid ()), start, end, SpanTypes.InclusiveExclusive);
				start = end;
			}
			return spannable;
		}
	}
}
