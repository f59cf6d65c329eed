using System;

namespace NordeBex.ClientLib.Login
{
	/// <summary>
	/// A sign-in that failed because of the user's input, not the network or the service:
	/// the user service knows no user by the given e-mail or login (result UnknownUser).
	/// </summary>
	public class LoginUserException : Exception
	{
		public LoginUserException(string message) : base(message)
		{
		}
	}
}
