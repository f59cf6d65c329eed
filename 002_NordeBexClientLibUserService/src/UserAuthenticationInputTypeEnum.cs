/*
 * Names three kinds of authentication input, valued 1, 2 and 4; the value 3 matches no member.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum UserAuthenticationInputTypeEnum
	{
		HashedPassword = 1,
		EmailOnetimePassword = 2,
		TimebasedOneTimePassword = 4,
	}
}
