/*
 * Four actions numbered implicitly: Undefined = 0, None = 1, Delete = 2 and Save = 3.
 */
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum PostActionEnum
	{
		 Undefined = 0,
		 None,
		 Delete,
		 Save
	}
}
