/*
 * Table for the 8.3 short-name check: a base of at most eight characters ending in a tilde and a
 * digit, an extension of up to three, outer spaces allowed, and null rejected.
 */
using RalsaRo.Util;
using Xunit;

namespace Field.Tests.Util
{
	public class FileNameTests
	{
		[Theory]
		[InlineData("PROGRA~1.TXT", true)]
		[InlineData("A~1.B", true)]
		[InlineData(" DOCUME~1.PDF ", true)]
		[InlineData("report.pdf", false)]
		[InlineData("AB~X.TXT", false)]
		[InlineData("LONGNAME~1.TXT", false)]
		[InlineData("PHOTO~1.JPEG", false)]
		[InlineData(null, false)]
		public void DetectsDos83ShortNames(string fileName, bool isShortName)
		{
			Assert.Equal(isShortName, FileNameUtilities.IsUsing8Point3ShortFilenameFormat(fileName));
		}
	}
}
