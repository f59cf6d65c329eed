using System;
using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using NordeBex.ClientLib.Login;

namespace NordeBex.ClientLib.UserService
{
	/// <summary>
	/// Sign-in calls on the user service at LoginUtilities.UserServiceAddress. Each call blocks,
	/// returns the reply's value, and throws when the service refuses: LoginUserException for an
	/// unknown user, LoginPasswordException for a wrong password or code, LoginValidationException
	/// for an e-mail not yet validated, a plain Exception with the service's message otherwise.
	/// </summary>
	public static class Login
	{
		static BackendServiceClient Client()
		{
#pragma warning disable CS0618
			return new BackendServiceClient(LoginUtilities.UserServiceAddress);
#pragma warning restore CS0618
		}

		static void Check(RemoteResponseExecutionResultEnum result, string message)
		{
			switch (result)
			{
				case RemoteResponseExecutionResultEnum.Success:
					return;
				case RemoteResponseExecutionResultEnum.UnknownUser:
					throw new LoginUserException(message);
				case RemoteResponseExecutionResultEnum.WrongPassword:
					throw new LoginPasswordException(message);
				case RemoteResponseExecutionResultEnum.NotValidated:
					throw new LoginValidationException(message);
				default:
					throw new Exception(string.IsNullOrEmpty(message) ? result.ToString() : message);
			}
		}

		/// <summary>
		/// A session for an identity that needs no further input, e.g. a legacy auth exchanged for
		/// an access token.
		/// </summary>
		public static UserSession UserSessionGet(UserIdentity identity)
		{
			var response = Client().GetUserSession(identity, new List<UserAuthenticationInput>(), null, new AgentInformation());
			Check(response.Result, response.Message);
			return response.Value;
		}

		/// <summary>
		/// Starts a step-up of the session the auth belongs to; the service sends an e-mail code, and
		/// the returned handle goes to UserSessionUpgrade with that code.
		/// </summary>
		public static AuthorizeBegin BeginAuthorize(string auth)
		{
			var identity = new UserIdentity { ValueType = UserIdentityTypeEnum.Bearer, Value = auth };
			var response = Client().AuthorizeBegin(identity, AuthenticationMethodReferenceEnum.EmailOneTimePassword, null);
			Check(response.Result, response.Message);
			return response.Value;
		}

		public static UserSession UserSessionUpgrade(UserIdentity identity, string authorizeBeginHandle, IEnumerable<UserAuthenticationInput> input)
		{
			var response = Client().Authorize(identity, input.ToList(), null, new AgentInformation(), authorizeBeginHandle);
			Check(response.Result, response.Message);
			return response.Value;
		}

		public static LoginUser GetUser(string auth)
		{
			var response = Client().GetUserFromAuth(auth);
			Check(response.Result, response.Message);
			var user = response.User;
			return new LoginUser
			{
				ID = user.ID, RealmID = user.RealmID, Guid = user.Guid, EMail = user.EMail, Login = user.Login,
				Created = user.Created, Changed = user.Changed, FirstName = user.FirstName, LastName = user.LastName,
				Phone = user.Phone, Company = user.Company, Language = user.Language, Newsletter = user.Newsletter,
				SSORights = user.SSORights, IsValidated = user.IsValidated, IsActive = user.IsActive, IsDeleted = user.IsDeleted, EnableEotp = user.EnableEotp,
				Auth = string.IsNullOrEmpty(response.Auth) ? auth : response.Auth,
			};
		}

		public static UserSessionClaims GetSessionClaims(string auth)
		{
			var response = Client().GetSessionClaims(auth);
			Check(response.Result, response.Message);
			return response.Value;
		}
	}
}
