/*
 * View kinds Personal = 0, Common = 1, Temporary = 5 and Header = 6; values 2 to 4 are unused.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Field.Service
{
	/// <summary>
	/// Defines types of views.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum ViewTypeEnum
	{
		Personal = 0,
		Common = 1,
		Temporary = 5,
		Header = 6
	}
}
