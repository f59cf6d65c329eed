using System.Globalization;

namespace Common
{
    public static class Globals
    {
        /// <summary>
        /// The number format of data and files: '.' for decimals, no group separator.
        /// </summary>
        public static readonly NumberFormatInfo nfi = new NumberFormatInfo { NumberDecimalSeparator = ".", NumberGroupSeparator = "" };
    }
}
