/*
 * Checks the JSON that Json.NET makes from SignUpForm and how SiteWalkMetadata.FromString reads
 * JSON, XML and other text. It also checks the vertical-drawing test.
 */
using MiraTro.Shared;
using MiraTro.Shared.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Field.Tests.Util
{
	public class SharedFormTests
	{
		[Fact]
		public void SignUpFormSendsOnlyItsDataMembersUnderTheirKeys()
		{
			var form = new SignUpForm { FirstName = "Ada", PhoneNumber = "12345678", Password = "pw", PasswordHash = "hash", Salt = "salt", MarketingConsent = true };

			// The keys come from the form's member names, such as firstname and projectId, not
			// from property names; PasswordHash, Salt and HasPasswordMessage are expected to be
			// left out.
			var json = JObject.FromObject(form);

			Assert.Equal("Ada", (string)json["firstname"]);
			Assert.Equal("12345678", (string)json["projectId"]);
			Assert.True((bool)json["consent"]);
			Assert.Null(json["PasswordHash"]);
			Assert.Null(json["Salt"]);
			Assert.Null(json["HasPasswordMessage"]);
		}

		[Fact]
		public void SiteWalkMetadataReadsJson()
		{
			var metadata = SiteWalkMetadata.FromString("{\"Fps\":\"30\",\"SiteID\":\"12\"}");

			Assert.Equal("30", metadata.Fps);
			Assert.Equal("12", metadata.SiteID);
		}

		[Fact]
		public void SiteWalkMetadataReadsXmlAndRepairsEscapedJsonOptions()
		{
			// The Options JSON has its quotes escaped twice, so after XML parsing it still reads
			// &quot;. FromString is expected to turn these back into quotes before it yields a
			// JObject.
			var metadata = SiteWalkMetadata.FromString("<Metadata Fps=\"25\" DrawingAreaID=\"9\" Options=\"{  &amp;quot;a&amp;quot;: 1}\"/>");

			Assert.Equal("25", metadata.Fps);
			Assert.Equal("9", metadata.DrawingAreaID);
			Assert.Equal(1, (int)((JObject)metadata.Options)["a"]);
			Assert.Null(metadata.State);
		}

		[Fact]
		public void SiteWalkMetadataIgnoresOtherText()
		{
			// Text that is neither JSON nor XML yields null.
			Assert.Null(SiteWalkMetadata.FromString("Fps=25"));
		}

		[Theory]
		[InlineData(0, 1, 0.1, true)]
		[InlineData(1, 0.1, 0, false)]
		public void DrawingIsVerticalWhenItsDirectionIsNearlyY(double x, double y, double z, bool vertical)
		{
			// (0, 1, 0.1) points almost along Y and counts as vertical; (1, 0.1, 0) points mostly
			// along X.
			Assert.Equal(vertical, FieldSharedDrawingUtilities.IsVerticalDrawing2Site(x, y, z));
		}
	}
}
