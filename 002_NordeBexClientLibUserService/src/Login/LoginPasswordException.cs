using System;

namespace NordeBex.ClientLib.Login
{
	/// <summary>
	/// A sign-in that failed because of the user's input, not the network or the service:
	/// the password does not match the user's (result WrongPassword).
	/// </summary>
	public class LoginPasswordException : Exception
	{
		public LoginPasswordException(string message) : base(message)
		{
		}
	}
}
