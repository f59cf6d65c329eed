// Stands in for the fonts a print server has: PDFsharp finds no fonts of its own on this machine, so prints are set in
// the first sans-serif TrueType font of the system's font folders (DejaVu Sans where it is installed).
using System;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace FieldServer
{
	public class ServerFontResolver : IFontResolver
	{
		public const string Family = "Print Sans";

		static readonly string[] s_folders = { "/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };

		public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
		{
			return new FontResolverInfo(bold ? "bold" : "regular", false, false);
		}

		public byte[] GetFont(string faceName)
		{
			var fonts = s_folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f))
				.SelectMany(f => Directory.EnumerateFiles(f, "*.ttf", SearchOption.AllDirectories)).ToList();
			var bold = faceName == "bold";
			var file = fonts.FirstOrDefault(f => Path.GetFileName(f) == (bold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf"))
				?? fonts.FirstOrDefault(f => Path.GetFileName(f).Contains("Sans") && Path.GetFileName(f).Contains("Bold") == bold)
				?? fonts.FirstOrDefault()
				?? throw new CommandFailure("ServerError", "no TrueType font on this machine to print with");
			return File.ReadAllBytes(file);
		}
	}
}
