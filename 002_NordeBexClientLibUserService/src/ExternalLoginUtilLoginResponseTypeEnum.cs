/*
 * Names three external login response kinds, numbered from one, so a default zero matches none.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum ExternalLoginUtilLoginResponseTypeEnum
	{
		Code = 1,
		Poll = 2,
		Token = 3,
	}
}
