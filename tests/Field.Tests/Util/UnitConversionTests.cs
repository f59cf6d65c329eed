/*
 * Pins the text the unit conversions produce: feet, inches and eighths; metres or feet switching
 * to km or miles at 5000 m; square feet; and currency and area symbols.
 */
using System.Globalization;
using CalbedexInternal;
using RalsaRo.Util;
using Xunit;

namespace Field.Tests.Util
{
	public class UnitConversionTests
	{
		[Theory]
		[InlineData(1.0, "3'-3⅜\"")]
		[InlineData(-0.3048, "-1'-0\"")]
		[InlineData(0.0254, "0'-1\"")]
		public void ImperialDistanceIsFeetInchesAndEighths(double meters, string expected)
		{
			Assert.Equal(expected, UnitConversions.MeterDistanceToImperialFIEString(meters));
		}

		[Theory]
		[InlineData(true, 4999, "4999 m")]
		[InlineData(true, 5000, "5 km")]
		[InlineData(false, 8046.72, "5 mi")]
		public void DistanceSwitchesToKilometresOrMilesAt5000Metres(bool metric, double distance, string expected)
		{
			Assert.Equal(expected, UnitConversions.FormatDistance(metric, distance));
		}

		[Fact]
		public void SquareMetresConvertToSquareFeet()
		{
			// 1 m² is about 10.764 ft², shown with three decimals.
			Assert.Equal("10.764 ft²", UnitConversions.SqFeetStringFromSqMeters(1, CultureInfo.InvariantCulture));
		}

		[Theory]
		[InlineData(FmCurrency.SEK, "kr.")]
		[InlineData(FmCurrency.EURO, "€")]
		[InlineData(FmCurrency.CHF, "Fr.")]
		public void CurrencyUnitIsItsSymbol(FmCurrency currency, string symbol)
		{
			Assert.Equal(symbol, currency.Unit());
		}

		[Fact]
		public void AreaUnitIsItsSymbol()
		{
			Assert.Equal("ft²", FmAreaUnit.SquareFoot.Unit());
		}
	}
}
