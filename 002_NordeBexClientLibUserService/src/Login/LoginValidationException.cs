using System;

namespace NordeBex.ClientLib.Login
{
	/// <summary>
	/// A sign-in that failed because of the user's input, not the network or the service:
	/// the user exists but has not validated the e-mail address yet (result NotValidated).
	/// </summary>
	public class LoginValidationException : Exception
	{
		public LoginValidationException(string message) : base(message)
		{
		}
	}
}
