/*
 * Checks the XML text helpers: MakeXmlSafe, IsXmlSafe agreeing with it, entity escaping, and an
 * XmlWriter extension that wraps a body in an element.
 */
using System.IO;
using System.Xml;
using RalsaRo.Util;
using Xunit;

namespace Field.Tests.Util
{
	public class XmlUtilitiesTests
	{
		[Fact]
		public void MakeXmlSafeReplacesTabulatorsAndQuotesAndDropsControlCharacters()
		{
			Assert.Equal("a\r\nb \"c\"d", XmlUtilities.MakeXmlSafe("a\vb\u0013“c”\0\u0001d"));
		}

		[Fact]
		public void MakeXmlSafeKeepsCharactersBeyondTheBasicPlane()
		{
			// The emoji is a surrogate pair and must pass through unchanged.
			Assert.Equal("Roof done 👍", XmlUtilities.MakeXmlSafe("Roof done 👍"));
		}

		[Fact]
		public void MakeXmlSafeUsesACustomNewLine()
		{
			// The custom newline, here the HTML one, replaces the vertical tab.
			Assert.Equal("a<br>b", XmlUtilities.MakeXmlSafe("a\vb", XmlUtilities.GetHtmlNewLine()));
		}

		[Theory]
		[InlineData("plain text & <tags>", true)]
		[InlineData("vertical\vtab", false)]
		[InlineData("bell\u0007", false)]
		[InlineData("“quoted”", false)]
		public void IsXmlSafeRejectsWhatMakeXmlSafeWouldChange(string value, bool safe)
		{
			Assert.Equal(safe, XmlUtilities.IsXmlSafe(value));
		}

		[Fact]
		public void EscapeXmlStringEscapesMarkup()
		{
			Assert.Equal("&lt;a href=&quot;x&quot;&gt;&amp;&apos;", XmlUtilities.EscapeXmlString("<a href=\"x\">&'"));
		}

		[Fact]
		public void WriteElementWrapperWrapsTheBody()
		{
			var text = new StringWriter();
			using (var xw = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
				xw.WriteElementWrapper("Outer", () => xw.WriteElementString("Inner", "1"));

			Assert.Equal("<Outer><Inner>1</Inner></Outer>", text.ToString());
		}
	}
}
