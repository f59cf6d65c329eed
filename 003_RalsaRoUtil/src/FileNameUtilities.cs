/*
 * Checks whether a name looks like a Windows 8.3 short alias, where a tilde and digits come before
 * a dot and a one- to three-character extension.
 */
using System;

namespace RalsaRo.Util
{
	public class FileNameUtilities
	{
		public static bool IsUsing8Point3ShortFilenameFormat(string filename)
		{
			if (string.IsNullOrWhiteSpace(filename))
				return false;

			filename = filename.Trim();
			var length = filename.Length;
			if (length < 5 || length > 12 || !filename.Contains("~") || !filename.Contains("."))
				return false;

			var tildaIndex = filename.LastIndexOf('~');
			var dotIndex = filename.LastIndexOf('.');
			var extensionLength = length - dotIndex - 1;
			// For "PROGRA~1.TXT": the tilde is at 6, the dot is at 8 and the extension has 3
			// characters, so every bound passes.
			if ( tildaIndex >= dotIndex || Math.Abs(tildaIndex - dotIndex) < 1 || tildaIndex < 1 || tildaIndex > 6 || dotIndex > 8 || extensionLength < 1 || extensionLength > 3)
				return false;

			foreach (var charInNumberPart in filename.Substring(tildaIndex+1, dotIndex-tildaIndex-1).ToCharArray())
			{
				if(!Char.IsDigit(charInNumberPart))
					return false;
			}

			return true;
		}
	}
}
