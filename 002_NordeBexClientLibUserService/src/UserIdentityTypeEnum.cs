/*
 * Names three user identity types; Bearer is 2 though listed last.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum UserIdentityTypeEnum
	{
		Login = 1,
		LegacyAuth = 3,
		Bearer = 2,
	}
}
