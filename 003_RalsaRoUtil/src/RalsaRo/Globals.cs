using System.Globalization;

namespace RalsaRo
{
	public static class Globals
	{
		/// <summary>
		/// Invariant number format ("." as decimal separator, no grouping), for numbers read from
		/// or written to files and services whatever the device's language.
		/// </summary>
		public static readonly NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;
	}
}
