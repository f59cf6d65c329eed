/*
 * Result codes carried by the Result field of each response class; Success is zero, so an unset
 * Result reads as success.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum RemoteResponseExecutionResultEnum
	{
		Success = 0,
		UnknownUser = 1,
		WrongPassword = 2,
		Collision = 3,
		NotValidated = 4,
		TokenFail = 5,
		Fail = 6,
		ServerError = 7,
		AliasCollision = 8,
		IllegalOperation = 9,
		IllegalForRealm = 10,
	}
}
