/*
 * Checks date, duration, number and file-size formatting against the language loaded with
 * Language.LoadFromString. That language is static state shared by every class in the
 * CommonStaticsCollection collection. Each test loads its own language first, and Dispose loads a
 * null language afterwards, so a culture set here does not reach the next test.
 */
using System;
using Common.Utilities;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	[Collection(CommonStaticsCollection.Name)]
	public class FormattingTests : IDisposable
	{
		public void Dispose()
		{
			// xUnit calls Dispose after every test, so each test starts from the null language
			// whatever it loaded last.
			Language.LoadFromString(null, "");
		}

		[Fact]
		public void DatesShowInTheFormatAndCultureOfTheLanguage()
		{
			var date = new DateTime(2024, 3, 5, 14, 30, 0);

			Language.LoadFromString("en-us", "");
			Assert.Equal("Mar 5 2024", date.FormatDate());
			Assert.Equal("Mar 5 2024, 2:30 PM", DateUtilities.FormatDate(date, true));
			Assert.Equal("", DateUtilities.FormatDate((DateTime?)null));

			// With a dateformatnotime text supplied, the date follows that pattern, and the month
			// name comes from the de-de culture: 5 March becomes "5. März".
			Language.LoadFromString("de-de", "dateformatnotime\td. MMMM yyyy\n");
			Assert.Equal("5. März 2024", date.FormatDate());
		}

		/// <summary>
		/// Under an hour the result is two-digit minutes and seconds, so 75 s gives "01:15". 3725 s
		/// is 1 h 2 min 5 s, so it gains an unpadded hour field.
		/// </summary>
		[Theory]
		[InlineData(0, "00:00")]
		[InlineData(75, "01:15")]
		[InlineData(3725, "1:02:05")]
		public void DurationsShowAsMinutesAndSeconds(int seconds, string expected)
		{
			Assert.Equal(expected, DateUtilities.FormatTimeFromSeconds(seconds));
		}

		[Fact]
		public void StoredTimesRoundTripAsUtc()
		{
			var utc = new DateTime(2024, 3, 5, 14, 30, 15, DateTimeKind.Utc);
			var text = utc.ToCalbedexDateTimeString();

			Assert.Equal(utc, text.ParseCalbedexDateTimeString(false));
			Assert.Equal(utc.ToLocalTime(), text.ParseCalbedexDateTimeString(true));
			// A string not in the stored format parses to null instead of throwing.
			Assert.Null("5/3/2024".ParseCalbedexDateTimeString(false));
		}

		[Fact]
		public void NumbersShowWithTheLanguagesSeparatorAndReadEitherSeparator()
		{
			Language.LoadFromString("da-dk", "");
			Assert.Equal(",", NumberUtilities.DecimalSeparator);
			Assert.Equal(".", NumberUtilities.InvalidDecimalSeperator);
			Assert.Equal("1234,5", 1234.5.ToCalbedexDoubleString());
			Assert.Equal(1234.5, "1234,5".ParseDouble());
			Assert.Equal(1234.5, "1234.5".ParseDouble());
			Assert.Null("abc".ParseDouble());
			Assert.Equal("", NumberUtilities.ToCalbedexDoubleString((double?)null));

			Language.LoadFromString("en-us", "");
			Assert.Equal("1234.5", 1234.5.ToCalbedexDoubleString());
		}

		/// <summary>
		/// 1536 / 1024 = 1.5 gives "1.5 KB". 5 MB shows no decimals because the value is whole.
		/// </summary>
		[Theory]
		[InlineData(512, "512 B")]
		[InlineData(1536, "1.5 KB")]
		[InlineData(5 * 1024 * 1024, "5 MB")]
		public void FileSizesUseTheLargestUnit(double bytes, string expected)
		{
			Assert.Equal(expected, FileUtilities.FormatFileSize(bytes));
		}
	}
}
