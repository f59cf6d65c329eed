using System.Text;
using System.Text.RegularExpressions;

namespace Common.Utilities
{
    public static class StringExtensions
    {
        private static readonly Regex s_numberRegex = new Regex(@"\d+", RegexOptions.Compiled);

        /// <summary>
        /// A key that sorts texts with numbers in number order: each run of digits is padded with
        /// zeros to ten digits, so "Level 2" comes before "Level 10".
        /// </summary>
        public static string Pad10(this string text)
        {
            if (text == null)
                return null;
            return s_numberRegex.Replace(text, m => m.Value.PadLeft(10, '0'));
        }

        /// <summary>
        /// <c>string.Format</c> with the text as the format, in the current language's culture.
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(Language.Culture, format, args);
        }

        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        /// <summary>
        /// <c>"Cancel".T()</c>: the text in the current language (<see cref="L.T(string)"/>). Written here,
        /// not in <see cref="L"/>, so that <c>using static Common.Utilities.L</c> can call <c>T("...")</c>.
        /// </summary>
        public static string T(this string text)
        {
            return L.T(text);
        }
    }
}
