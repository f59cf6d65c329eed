using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
	/// <summary>
	/// A signed-in user as Login.GetUser hands it out: the user's data and the auth the session
	/// runs on, which the app's own service calls take.
	/// </summary>
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class LoginUser : ViewUser
	{
		public string Auth;
	}
}
