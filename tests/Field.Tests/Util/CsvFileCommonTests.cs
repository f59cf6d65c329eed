/*
 * Exposes SpecialChars through a subclass and checks that delimiter and quote come before carriage
 * return and line feed.
 */
using RalsaRo.Text;
using Xunit;

namespace Field.Tests.Util
{
	public class CsvFileCommonTests
	{
		class Csv : CsvFileCommon
		{
			public char[] Special => SpecialChars;
		}

		[Fact]
		public void DelimiterAndQuoteAreTheFirstSpecialCharacters()
		{
			var csv = new Csv { Delimiter = ';', Quote = '\'' };

			Assert.Equal(new[] { ';', '\'', '\r', '\n' }, csv.Special);
		}
	}
}
