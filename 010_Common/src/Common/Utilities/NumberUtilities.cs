using System;
using System.Globalization;

namespace Common.Utilities
{
    public static class NumberUtilities
    {
        /// <summary>
        /// The decimal separator of the app's language, e.g. "," for Danish.
        /// </summary>
        public static string DecimalSeparator => Language.Culture.NumberFormat.NumberDecimalSeparator;

        /// <summary>
        /// The other of '.' and ','; typed in by habit, so number entries take it too and read it
        /// as the decimal separator.
        /// </summary>
        public static string InvalidDecimalSeperator => DecimalSeparator == "," ? "." : ",";

        public static int? ZeroToNull(this int? value)
        {
            return value == 0 ? null : value;
        }

        public static int? ZeroToNull(this int value)
        {
            return value == 0 ? (int?)null : value;
        }

        /// <summary>
        /// True while the text is only a minus sign: the start of a number, not yet one.
        /// </summary>
        public static bool IsMinusCharacter(string text)
        {
            return text == "-";
        }

        /// <summary>
        /// True while the text is only a minus sign or a decimal separator (or both).
        /// </summary>
        public static bool IsMinusOrDecimalSeparator(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            var rest = text.StartsWith("-") ? text.Substring(1) : text;
            return rest.Length == 0 || rest == "." || rest == ",";
        }

        public static int? ParseInteger(this string text)
        {
            if (int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                return value;
            return null;
        }

        /// <summary>
        /// Reads a number written with either '.' or ',' as its decimal separator; null when the
        /// text isn't a number.
        /// </summary>
        public static double? ParseDouble(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            if (double.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                return value;
            return null;
        }

        /// <summary>
        /// A number as the pages show it: the language's decimal separator, no group separator and
        /// no trailing zeros, e.g. 1234.5 gives "1234,5" in Danish. Empty for no number.
        /// </summary>
        public static string ToCalbedexDoubleString(this double? value)
        {
            return value.HasValue ? value.Value.ToCalbedexDoubleString() : string.Empty;
        }

        public static string ToCalbedexDoubleString(this double value)
        {
            var format = (NumberFormatInfo)Language.Culture.NumberFormat.Clone();
            format.NumberGroupSeparator = "";
            return value.ToString("0.##########", format);
        }
    }
}
