/*
 * Names the four login modes that can be offered; values start at one, so zero names none.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum LoginOptionsLoginModeEnum
	{
		Password = 1,
		External = 2,
		TimebasedOnetimePassword = 3,
		EmailOnetimePassword = 4,
	}
}
