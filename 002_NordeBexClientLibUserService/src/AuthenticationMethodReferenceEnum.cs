/*
 * Names the authentication methods a user may have used, with None as the zero default.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum AuthenticationMethodReferenceEnum
	{
		None = 0,
		MFA = 1,
		Password = 2,
		EmailOneTimePassword = 3,
		TimebasedOneTimePassword = 4,
		AzureADMFA = 5,
	}
}
