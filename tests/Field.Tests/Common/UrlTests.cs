/*
 * Covers stateless URL and path helpers. They append escaped query parameters, turn http into
 * https, tell local paths from web URLs, make a server and user pair into a file-safe name, and
 * map an extension to a FileType and FileClass. Nothing here touches shared state, so the class
 * needs no collection.
 */
using Common.Utilities;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	public class UrlTests
	{
		[Fact]
		public void QueriesAreAddedEscapedAndEmptyOnesLeftOut()
		{
			// "+" and "=" are escaped to %2B and %3D, and the pair with a null value is left out.
			// A URL that already has a query gets "&" instead of "?".
			Assert.Equal("https://host/file.pdf?auth=a%2Bb%3D",
				UrlUtilities.AddQueryStringsToUrl("https://host/file.pdf", ("auth", "a+b="), ("skip", null)));
			Assert.Equal("https://host/file?x=1&auth=t",
				UrlUtilities.AddQueryStringsToUrl("https://host/file?x=1", ("auth", "t")));
		}

		[Theory]
		[InlineData("http://host/a", "https://host/a")]
		[InlineData("https://host/a", "https://host/a")]
		[InlineData("/data/file.jpg", "/data/file.jpg")]
		[InlineData(null, null)]
		public void HttpBecomesHttps(string url, string expected)
		{
			// Only the http scheme is rewritten. Paths and null pass through unchanged.
			Assert.Equal(expected, url.HTTPSify());
		}

		[Theory]
		[InlineData("/storage/photo.jpg", true, false)]
		[InlineData("file:///storage/photo.jpg", true, false)]
		[InlineData("https://host/photo.jpg", false, true)]
		[InlineData("", false, false)]
		public void LocalPathsAndWebUrlsAreToldApart(string path, bool local, bool valid)
		{
			Assert.Equal(local, UrlUtilities.IsLocalPath(path));
			Assert.Equal(valid, UrlUtilities.IsValidUrl(path));
		}

		[Fact]
		public void DatabaseNamesAreMadeFileSafe()
		{
			// ":", "/" and "@" each become "_" while dots stay. The two parts are joined with one
			// more "_".
			Assert.Equal("https___field.example.com_ann_site.dk", UrlUtilities.Sanitize("https://field.example.com", "ann@site.dk"));
		}

		/// <summary>
		/// The extension is matched without regard to case and with the query stripped. A dot
		/// inside a folder name is not taken as an extension. png is an image but a different
		/// FileType from jpeg.
		/// </summary>
		[Theory]
		[InlineData("https://host/doc.PDF?auth=x", FileType.Pdf, FileClass.PDF)]
		[InlineData("/photos/IMG_1.jpeg", FileType.Photo, FileClass.Image)]
		[InlineData("plan.png", FileType.ImageNoMetadataSupport, FileClass.Image)]
		[InlineData("walk.mp4", FileType.Video, FileClass.Video)]
		[InlineData("notes.docx", FileType.Document, FileClass.Document)]
		[InlineData("folder.v2/noextension", FileType.Unknown, FileClass.Unknown)]
		public void FileTypeComesFromTheExtension(string url, FileType type, FileClass fileClass)
		{
			Assert.Equal(type, url.GetFileType());
			Assert.Equal(fileClass, url.GetFileClass());
		}
	}
}
