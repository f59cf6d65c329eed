// Stands in for the user service (NordeBex.ClientLib.UserService.BackendServiceClient's server): the external login
// (a login page in the browser, then the app trades its temporary session token for the session's auth) and the
// user behind an auth and the claims of its session.
using System;
using NordeBex.ClientLib.UserService;

namespace FieldServer
{
	public class UserService : RpcService
	{
		readonly Func<string> loginPageUrl;

		public UserService(ServerData data, Func<string> loginPageUrl) : base(data)
		{
			this.loginPageUrl = loginPageUrl;
		}

		/// <summary>
		/// Starts a login for a user the service holds: a fresh temporary session token and the login page that
		/// takes the user's password for it.
		/// </summary>
		public ResponseExternalLoginRedirect GetExternalLoginRedirect(string email, string callbackUrl, ExternalLoginUtilLoginResponseTypeEnum mode)
		{
			var user = Data.FindUser(email);
			if (user == null)
				return new ResponseExternalLoginRedirect { Result = RemoteResponseExecutionResultEnum.UnknownUser, Message = "Unknown user " + email };
			var request = new LoginRequest { TemporarySessionToken = Guid.NewGuid().ToString("N"), Email = user.Email, CallbackUrl = callbackUrl };
			Data.LoginRequests[request.TemporarySessionToken] = request;
			return new ResponseExternalLoginRedirect
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new ExternalLoginRedirect
				{
					ExternalLoginRedirectUrl = loginPageUrl() + "?token=" + request.TemporarySessionToken,
					TemporarySessionToken = request.TemporarySessionToken,
				},
			};
		}

		/// <summary>
		/// The session's auth, once the login page has let the user in; a token is traded once.
		/// </summary>
		public ResponseAuth GetAuthFromTemporarySessionToken(string tempSessionToken)
		{
			if (tempSessionToken == null || !Data.LoginRequests.TryGetValue(tempSessionToken, out var request) || request.Used)
				return new ResponseAuth { Result = RemoteResponseExecutionResultEnum.TokenFail, Message = "Unknown or used login token" };
			if (request.User == null)
				return new ResponseAuth { Result = RemoteResponseExecutionResultEnum.NotValidated, Message = "The login has not been completed" };
			request.Used = true;
			Data.LoginRequests.Remove(tempSessionToken);
			return new ResponseAuth { Result = RemoteResponseExecutionResultEnum.Success, Auth = Data.OpenSession(request.User) };
		}

		public ResponseAuth AwaitAuthFromTemporarySessionToken(string tempSessionToken)
		{
			return GetAuthFromTemporarySessionToken(tempSessionToken);
		}

		public ResponseUser GetUser(string auth)
		{
			var user = Data.FindSession(auth);
			if (user == null)
				return new ResponseUser { Result = RemoteResponseExecutionResultEnum.TokenFail, Message = "unrecognized auth" };
			return new ResponseUser { Result = RemoteResponseExecutionResultEnum.Success, User = View(user) };
		}

		public ResponseLoginAuthentication GetUserFromAuth(string auth)
		{
			var user = Data.FindSession(auth);
			if (user == null)
				return new ResponseLoginAuthentication { Result = RemoteResponseExecutionResultEnum.TokenFail, Message = "unrecognized auth" };
			return new ResponseLoginAuthentication { Result = RemoteResponseExecutionResultEnum.Success, Auth = auth, User = View(user), MetaData = new Metadata() };
		}

		/// <summary>
		/// The claims of the session behind an auth: its user, acted for by no admin and with no admin rights.
		/// </summary>
		public ResponseSessionClaims GetSessionClaims(string bearerAuth)
		{
			var user = Data.FindSession(bearerAuth);
			if (user == null)
				return new ResponseSessionClaims { Result = RemoteResponseExecutionResultEnum.TokenFail, Message = "unrecognized auth" };
			return new ResponseSessionClaims { Result = RemoteResponseExecutionResultEnum.Success, Value = new UserSessionClaims { User = View(user), Meta = new Metadata() } };
		}

		public RemoteResponse InvalidateSession(string auth)
		{
			var known = auth != null && Data.Sessions.Remove(auth);
			return new RemoteResponse { Result = known ? RemoteResponseExecutionResultEnum.Success : RemoteResponseExecutionResultEnum.TokenFail };
		}

		static ViewUser View(ServerUser user)
		{
			return new ViewUser
			{
				ID = user.ID,
				Guid = user.Guid,
				EMail = user.Email,
				Login = user.Email,
				Created = user.Created,
				Changed = user.Created,
				FirstName = user.FirstName,
				LastName = user.LastName,
				Phone = user.Phone,
				Company = user.Company?.Name,
				Language = user.Language,
				IsValidated = true,
				IsActive = true,
			};
		}
	}
}
