/*
 * Extension methods that turn FmCurrency and FmAreaUnit values into the short unit symbols shown
 * next to amounts and areas.
 */
using System;
using CalbedexInternal;

namespace RalsaRo.Util
{
	public static class CalbedexCoreUtilities
	{
		public static string Unit(this FmCurrency currency)
		{
			switch (currency)
			{
				// The three krone currencies share one symbol, so the unit alone cannot tell them
				// apart.
				case FmCurrency.DKK:
				case FmCurrency.SEK:
				case FmCurrency.NOK:
					return "kr.";
				case FmCurrency.USD:
					return "$";
				case FmCurrency.EURO:
					return "€";
				case FmCurrency.GBP:
					return "£";
				case FmCurrency.PLN:
					return "zł";
				case FmCurrency.CHF:
					return "Fr.";
				// Any value without a case throws.
				default:
					throw new NotImplementedException();
			}
		}

		public static string Unit(this FmAreaUnit unit)
		{
			switch (unit)
			{
				case FmAreaUnit.SquareMeter:
					return "m²";
				case FmAreaUnit.SquareFoot:
					return "ft²";
				default:
					throw new NotImplementedException();
			}
		}
	}
}
