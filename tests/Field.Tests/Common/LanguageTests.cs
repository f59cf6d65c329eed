/*
 * Covers Language lookups from a tab-separated key/text string, the fallback to the key or to a
 * given default, and saving and reloading language files. The constructor points
 * Language.LanguageFolder at a new temporary folder for each test. Dispose resets the language and
 * deletes that folder.
 */
using System;
using System.IO;
using Common.Utilities;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	[Collection(CommonStaticsCollection.Name)]
	public class LanguageTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "language-tests-" + Guid.NewGuid());

		public LanguageTests()
		{
			Language.LanguageFolder = folder;
		}

		public void Dispose()
		{
			Language.LoadFromString(null, "");
			// The folder may not exist if nothing was saved. DirectoryNotFoundException is an
			// IOException, so cleanup never fails a test.
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		[Fact]
		public void TextsComeFromTheLanguageAndFallBackToTheKey()
		{
			// Each line holds a key, a tab and a text. "Log in" has an empty text, so it falls
			// back to its key. "\\n" in the file stands for a real newline in the key and the
			// text.
			Language.LoadFromString("da-dk", "Cancel\tAnnuller\nLog in\t\n{0} photos\t{0} fotos\ndateformat\td. MMM yyyy\nFirst\\nline\tFørste\\nlinje\n");

			Assert.Equal("Annuller", L.T("Cancel"));
			Assert.Equal("Annuller", "Cancel".T());
			Assert.Equal("Log in", L.T("Log in"));
			Assert.Equal("Send", L.T("Send"));
			Assert.Equal("d. MMM yyyy", L.T("dateformat", "MMM d yyyy"));
			Assert.Equal("h:mm tt", L.T("timeformat", "h:mm tt"));
			Assert.Equal("Første\nlinje", L.T("First\nline"));
			Assert.Equal("3 fotos", Language.TranslateNumber(3, "1 photo", "{0} photos"));
			Assert.Equal("1 photo", Language.TranslateNumber(1, "1 photo", "{0} photos"));
			// Keys looked up without a text are listed one per line in sorted order, not lookup
			// order. Keys that had a text, like Cancel, are left out.
			Assert.Equal("1 photo\nLog in\nSend\ntimeformat", Language.GetUnstranslatedKeysString());
		}

		[Fact]
		public void ADownloadedLanguageFileIsUsedOnTheNextStart()
		{
			Assert.False(Language.TryLoadFromSavedLanguageFile("nl-nl"));

			Language.SaveLanguageFile("nl-nl", "Cancel\tAnnuleren\n");
			Language.LoadFromString("en-us", "");
			Assert.Equal("Cancel", L.T("Cancel"));

			// "NL-NL" finds the file saved as "nl-nl", and LanguageID reads back in lower case.
			Assert.True(Language.TryLoadFromSavedLanguageFile("NL-NL"));
			Assert.Equal("nl-nl", Language.LanguageID);
			Assert.Equal("Annuleren", L.T("Cancel"));

			Language.ClearCachedLanguageFiles();
			Assert.False(Language.TryLoadFromSavedLanguageFile("nl-nl"));
		}
	}
}
