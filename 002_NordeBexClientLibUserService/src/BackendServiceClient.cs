/*
 * Typed client for a remote user service: each public method turns its parameters into one named
 * command and sends it through the inherited SendCommand, returning the response type named as the
 * generic argument. Every command starts in NewCommand, which stamps the version and the client's
 * application identifier and tag onto it, so those fields are state shared by all calls. Each
 * method then chains its own arguments under literal names, using AddArgumentSimple for strings,
 * numbers and booleans and AddArgument for enums, lists and objects. No method here checks its
 * inputs or inspects the response: nulls are handed to the builder as given, and the result object
 * is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using RalsaRo.RPC;
using RalsaRo.RPC.Definition;
namespace NordeBex.ClientLib.UserService
{
	/// <summary>
	/// Every public method follows the same three steps (NewCommand, chained arguments,
	/// SendCommand), so a new remote operation is added by copying that shape with the service's
	/// command name and argument names.
	/// </summary>
	public class BackendServiceClient : RalsaRo.RPC.BaseClient
	{
		/// <summary>
		/// Read by NewCommand on every call, so it is attached to each command this client sends;
		/// only the obsolete constructor sets it to null explicitly.
		/// </summary>
		protected string _applicationIdentifier = null;
		/// <summary>
		/// Set only by the three-argument constructor; with the other two constructors it stays
		/// null, yet NewCommand still adds a "tag" argument carrying that null.
		/// </summary>
		protected string _tag = null;
		/// <summary>
		/// Passed with the command name to every CommandBuilder; nothing in this class changes it
		/// after initialisation, so commands go out with version 1.
		/// </summary>
		protected int _version = 1;

		/// <summary>
		/// For example, constructing with applicationIdentifier "app" and tag "t" makes every later
		/// command carry applicationIdentifier "app" and tag "t" in addition to its own arguments.
		/// </summary>
		public BackendServiceClient (string applicationIdentifier, string tag, string serviceurl) : base (serviceurl, false)
		{
			_applicationIdentifier = applicationIdentifier;
			_tag = tag;
		}
		/// <summary>
		/// Leaves _tag at its null initial value, so commands from this instance carry a null tag.
		/// </summary>
		public BackendServiceClient (string applicationIdentifier, string serviceurl) : base (serviceurl, false)
		{
			_applicationIdentifier = applicationIdentifier;
		}


		/// <summary>
		/// Leaves both the identifier and the tag null, so every command is sent with both shared
		/// arguments null.
		/// </summary>
		[Obsolete ("Use constructor with 'applicationIdentifier'")]
		public BackendServiceClient (string serviceurl) : base (serviceurl, false)
		{
			_applicationIdentifier = null;
		}

		/// <summary>
		/// Single entry point for building commands: the two shared arguments are added before any
		/// method-specific ones, so they come first in every command.
		/// </summary>
		protected BaseClient.CommandBuilder NewCommand (string name)
		{
			// The name given here is the remote command name; it matches the calling method's
			// name, but it is this string, not the C# method name, that selects the operation.
			BaseClient.CommandBuilder c = new BaseClient.CommandBuilder (name, _version);
			c.AddArgumentSimple ("applicationIdentifier", _applicationIdentifier);
			c.AddArgumentSimple ("tag", _tag);
			return c;
		}
		/// <summary>
		/// Argument names are string literals, so renaming a C# parameter leaves what is sent
		/// unchanged, while editing a literal changes it.
		/// </summary>
		public RemoteResponse AcceptInvitation (string email, string token)
		{
			var command = NewCommand("AcceptInvitation")
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("token",		token);
			// Returns whatever SendCommand produces for RemoteResponse; no result field is
			// examined before returning.
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// Takes the token, auth and domain name as plain strings and returns the realm
		/// configuration type also returned by the GetRealmConfig family.
		/// </summary>
		public ResponseRealmConfig ActivateMicrosoftSSO (string token, string auth, string domainName)
		{
			var command = NewCommand("ActivateMicrosoftSSO")
				.AddArgumentSimple ("token",		token)
				.AddArgumentSimple ("auth",		auth)
				.AddArgumentSimple ("domainName",		domainName);
			return base.SendCommand<ResponseRealmConfig> (command);
		}
		/// <summary>
		/// region is an enum and so goes through AddArgument, unlike the string arguments around
		/// it.
		/// </summary>
		public RemoteResponse AddOrUpdateUserConsent (string apptoken, string userGuid, RegionEnum region, string payload, string confirmationText, string tag)
		{
			var command = NewCommand("AddOrUpdateUserConsent")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("userGuid",		userGuid)
				.AddArgument ("region",		region)
				.AddArgumentSimple ("payload",		payload)
				.AddArgumentSimple ("confirmationText",		confirmationText)
				.AddArgumentSimple ("tag",		tag);
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// Sends thirteen arguments in a fixed order; isActive, realmID and newsletter are value
		/// types passed through AddArgumentSimple like the strings.
		/// </summary>
		public ResponseUser AdminUpdate (string apptoken, string guid, string email, string login, bool isActive, int realmID, string hash, string firstname, string lastname, string company, string phone, string language, bool newsletter)
		{
			var command = NewCommand("AdminUpdate")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("guid",		guid)
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("login",		login)
				.AddArgumentSimple ("isActive",		isActive)
				.AddArgumentSimple ("realmID",		realmID)
				.AddArgumentSimple ("hash",		hash)
				.AddArgumentSimple ("firstname",		firstname)
				.AddArgumentSimple ("lastname",		lastname)
				.AddArgumentSimple ("company",		company)
				.AddArgumentSimple ("phone",		phone)
				.AddArgumentSimple ("language",		language)
				.AddArgumentSimple ("newsletter",		newsletter);
			return base.SendCommand<ResponseUser> (command);
		}
		/// <summary>
		/// Takes the same identity, input list, salt and agent arguments as GetUserSession plus
		/// authorizeBeginHandle, a string like the Handle field carried in the result of
		/// AuthorizeBegin.
		/// </summary>
		public ResponseUserSession Authorize (UserIdentity identity, List<UserAuthenticationInput> userinput, string inputSalt, AgentInformation userAgent, string authorizeBeginHandle)
		{
			var command = NewCommand("Authorize")
				.AddArgument ("identity",		identity)
				.AddArgument ("userinput",		userinput)
				.AddArgumentSimple ("inputSalt",		inputSalt)
				.AddArgument ("userAgent",		userAgent)
				.AddArgumentSimple ("authorizeBeginHandle",		authorizeBeginHandle);
			return base.SendCommand<ResponseUserSession> (command);
		}
		/// <summary>
		/// The result wraps an AuthorizeBegin value holding a handle and, optionally, the details
		/// of an email one-time code.
		/// </summary>
		public ResponseAuthorizeBegin AuthorizeBegin (UserIdentity identity, AuthenticationMethodReferenceEnum acr, string optionalResource)
		{
			var command = NewCommand("AuthorizeBegin")
				.AddArgument ("identity",		identity)
				.AddArgument ("acr",		acr)
				.AddArgumentSimple ("optionalResource",		optionalResource);
			return base.SendCommand<ResponseAuthorizeBegin> (command);
		}
		/// <summary>
		/// Shares its command argument name tempSessionToken with GetAuthFromTemporarySessionToken
		/// but sends a different command name.
		/// </summary>
		public ResponseAuth AwaitAuthFromTemporarySessionToken (string tempSessionToken)
		{
			var command = NewCommand("AwaitAuthFromTemporarySessionToken")
				.AddArgumentSimple ("tempSessionToken",		tempSessionToken);
			return base.SendCommand<ResponseAuth> (command);
		}
		public RemoteResponse ConfirmValidEmail (string apptoken, string email)
		{
			var command = NewCommand("ConfirmValidEmail")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// Unlike CreateValidated2, this takes no apptoken and no login, realm or active flag, but
		/// does take referer and invitation strings.
		/// </summary>
		public ResponseUser Create (string referer, string email, string salt, string hash, string firstname, string lastname, string company, string phone, string language, bool newsletter, string invitation)
		{
			var command = NewCommand("Create")
				.AddArgumentSimple ("referer",		referer)
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("salt",		salt)
				.AddArgumentSimple ("hash",		hash)
				.AddArgumentSimple ("firstname",		firstname)
				.AddArgumentSimple ("lastname",		lastname)
				.AddArgumentSimple ("company",		company)
				.AddArgumentSimple ("phone",		phone)
				.AddArgumentSimple ("language",		language)
				.AddArgumentSimple ("newsletter",		newsletter)
				.AddArgumentSimple ("invitation",		invitation);
			return base.SendCommand<ResponseUser> (command);
		}
		public RemoteResponse CreateEmptyUser (string apptoken, string email)
		{
			var command = NewCommand("CreateEmptyUser")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// Accepts only a secret, without the shared apptoken, and returns the same ResponseAuth
		/// type as the other Auth lookups.
		/// </summary>
		public ResponseAuth CreateTemporarySessionToken (string secret)
		{
			var command = NewCommand("CreateTemporarySessionToken")
				.AddArgumentSimple ("secret",		secret);
			return base.SendCommand<ResponseAuth> (command);
		}
		/// <summary>
		/// A separate remote command, not an overload of Create: it adds apptoken, login, isActive,
		/// realmID and a createinvalid flag.
		/// </summary>
		public ResponseUser CreateValidated2 (string apptoken, string email, string login, bool isActive, int realmID, string salt, string hash, string firstname, string lastname, string company, string phone, string language, bool newsletter, bool createinvalid)
		{
			var command = NewCommand("CreateValidated2")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("login",		login)
				.AddArgumentSimple ("isActive",		isActive)
				.AddArgumentSimple ("realmID",		realmID)
				.AddArgumentSimple ("salt",		salt)
				.AddArgumentSimple ("hash",		hash)
				.AddArgumentSimple ("firstname",		firstname)
				.AddArgumentSimple ("lastname",		lastname)
				.AddArgumentSimple ("company",		company)
				.AddArgumentSimple ("phone",		phone)
				.AddArgumentSimple ("language",		language)
				.AddArgumentSimple ("newsletter",		newsletter)
				.AddArgumentSimple ("createinvalid",		createinvalid);
			return base.SendCommand<ResponseUser> (command);
		}
		/// <summary>
		/// Counterpart of EnableMfaEmailOnetimePassword; both send only the bearer token and differ
		/// in command name alone.
		/// </summary>
		public RemoteResponse DisableMfaEmailOnetimePassword (string bearerAuth)
		{
			var command = NewCommand("DisableMfaEmailOnetimePassword")
				.AddArgumentSimple ("bearerAuth",		bearerAuth);
			return base.SendCommand<RemoteResponse> (command);
		}
		public RemoteResponse EnableMfaEmailOnetimePassword (string bearerAuth)
		{
			var command = NewCommand("EnableMfaEmailOnetimePassword")
				.AddArgumentSimple ("bearerAuth",		bearerAuth);
			return base.SendCommand<RemoteResponse> (command);
		}
		public ResponseAuthenticationPolicies GetAllAuthenticationPolicies (string apptoken)
		{
			var command = NewCommand("GetAllAuthenticationPolicies")
				.AddArgumentSimple ("apptoken",		apptoken);
			return base.SendCommand<ResponseAuthenticationPolicies> (command);
		}
		/// <summary>
		/// GetAllUsers, GetAllUsersInRealm and GetAllUsersOnDomain all return ResponseUsers and
		/// differ only in the filter argument they add.
		/// </summary>
		public ResponseUsers GetAllUsers (string apptoken)
		{
			var command = NewCommand("GetAllUsers")
				.AddArgumentSimple ("apptoken",		apptoken);
			return base.SendCommand<ResponseUsers> (command);
		}
		public ResponseUsers GetAllUsersInRealm (string apptoken, int realmid)
		{
			var command = NewCommand("GetAllUsersInRealm")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("realmid",		realmid);
			return base.SendCommand<ResponseUsers> (command);
		}
		public ResponseUsers GetAllUsersOnDomain (string apptoken, string domain)
		{
			var command = NewCommand("GetAllUsersOnDomain")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("domain",		domain);
			return base.SendCommand<ResponseUsers> (command);
		}
		/// <summary>
		/// Looks up auth from a refresh token plus email, while GetAuthFromSSOToken takes a token
		/// plus an integer realm.
		/// </summary>
		public ResponseAuth GetAuthFromOauthToken (string refreshToken, string email)
		{
			var command = NewCommand("GetAuthFromOauthToken")
				.AddArgumentSimple ("refreshToken",		refreshToken)
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<ResponseAuth> (command);
		}
		public ResponseAuth GetAuthFromSSOToken (string SSOToken, int realm)
		{
			var command = NewCommand("GetAuthFromSSOToken")
				.AddArgumentSimple ("SSOToken",		SSOToken)
				.AddArgumentSimple ("realm",		realm);
			return base.SendCommand<ResponseAuth> (command);
		}
		public ResponseAuth GetAuthFromTemporarySessionToken (string tempSessionToken)
		{
			var command = NewCommand("GetAuthFromTemporarySessionToken")
				.AddArgumentSimple ("tempSessionToken",		tempSessionToken);
			return base.SendCommand<ResponseAuth> (command);
		}
		public ResponseCompany GetCompanySuggestions (string email)
		{
			var command = NewCommand("GetCompanySuggestions")
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<ResponseCompany> (command);
		}
		public ResponseRealmConfig GetDomainRealmConfig (string apptoken, string email)
		{
			var command = NewCommand("GetDomainRealmConfig")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<ResponseRealmConfig> (command);
		}
		public ResponseElevatedUsers GetElevatedUsers (string auth)
		{
			var command = NewCommand("GetElevatedUsers")
				.AddArgumentSimple ("auth",		auth);
			return base.SendCommand<ResponseElevatedUsers> (command);
		}
		/// <summary>
		/// mode is an enum and is sent through AddArgument; GetExternalLoginUrl below sends the
		/// same three arguments plus a configuration object.
		/// </summary>
		public ResponseExternalLoginRedirect GetExternalLoginRedirect (string email, string callbackUrl, ExternalLoginUtilLoginResponseTypeEnum mode)
		{
			var command = NewCommand("GetExternalLoginRedirect")
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("callbackUrl",		callbackUrl)
				.AddArgument ("mode",		mode);
			return base.SendCommand<ResponseExternalLoginRedirect> (command);
		}
		public ResponseExternalLoginRedirect GetExternalLoginUrl (string email, string callbackUrl, ExternalLoginUtilLoginResponseTypeEnum mode, ClientConfiguration configuration)
		{
			var command = NewCommand("GetExternalLoginUrl")
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("callbackUrl",		callbackUrl)
				.AddArgument ("mode",		mode)
				.AddArgument ("configuration",		configuration);
			return base.SendCommand<ResponseExternalLoginRedirect> (command);
		}
		/// <summary>
		/// GetLoginOptions and LoginOptionsGet are distinct commands returning the same type; the
		/// latter also sends a ClientConfiguration.
		/// </summary>
		public ResponseLoginOptions GetLoginOptions (string email)
		{
			var command = NewCommand("GetLoginOptions")
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<ResponseLoginOptions> (command);
		}
		/// <summary>
		/// GetLoginProvider2 sends the same command shape plus callbackUrl, under its own command
		/// name.
		/// </summary>
		public ResponseExternalLogin GetLoginProvider (string email)
		{
			var command = NewCommand("GetLoginProvider")
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<ResponseExternalLogin> (command);
		}
		public ResponseExternalLogin GetLoginProvider2 (string email, string callbackUrl)
		{
			var command = NewCommand("GetLoginProvider2")
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("callbackUrl",		callbackUrl);
			return base.SendCommand<ResponseExternalLogin> (command);
		}
		public ResponseInvite GetNewUserInviteURL (string apptoken, string email, string acceptcallbackurl, string redirecturl)
		{
			var command = NewCommand("GetNewUserInviteURL")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("acceptcallbackurl",		acceptcallbackurl)
				.AddArgumentSimple ("redirecturl",		redirecturl);
			return base.SendCommand<ResponseInvite> (command);
		}
		/// <summary>
		/// Same arguments as GetNewUserInviteURL plus the emptyUser flag, sent as a separate
		/// command name.
		/// </summary>
		public ResponseInvite GetNewUserInviteURL2 (string apptoken, string email, string acceptcallbackurl, string redirecturl, bool emptyUser)
		{
			var command = NewCommand("GetNewUserInviteURL2")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("acceptcallbackurl",		acceptcallbackurl)
				.AddArgumentSimple ("redirecturl",		redirecturl)
				.AddArgumentSimple ("emptyUser",		emptyUser);
			return base.SendCommand<ResponseInvite> (command);
		}
		public RemoteResponse GetNumberOfUsersInRealm (string apptoken, int realmid)
		{
			var command = NewCommand("GetNumberOfUsersInRealm")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("realmid",		realmid);
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// realmID is an int sent with AddArgumentSimple; callbackUrl is passed through as a string
		/// with no checks.
		/// </summary>
		public ResponseRealmConfig GetRealmConfig (string apptoken, int realmID, string callbackUrl)
		{
			var command = NewCommand("GetRealmConfig")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("realmID",		realmID)
				.AddArgumentSimple ("callbackUrl",		callbackUrl);
			return base.SendCommand<ResponseRealmConfig> (command);
		}
		/// <summary>
		/// Needs only an email; the result carries Salt together with HashCount and
		/// ProtocolVersion, plus a NotValidated flag.
		/// </summary>
		public ResponseSalt GetSalt (string email)
		{
			var command = NewCommand("GetSalt")
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<ResponseSalt> (command);
		}
		public ResponseSessionClaims GetSessionClaims (string bearerAuth)
		{
			var command = NewCommand("GetSessionClaims")
				.AddArgumentSimple ("bearerAuth",		bearerAuth);
			return base.SendCommand<ResponseSessionClaims> (command);
		}
		/// <summary>
		/// GetUser and GetUserAllowInvalid send identical arguments; only the command name differs,
		/// and so does any server-side handling tied to it.
		/// </summary>
		public ResponseUser GetUser (string auth)
		{
			var command = NewCommand("GetUser")
				.AddArgumentSimple ("auth",		auth);
			return base.SendCommand<ResponseUser> (command);
		}
		public ResponseUser GetUserAllowInvalid (string auth)
		{
			var command = NewCommand("GetUserAllowInvalid")
				.AddArgumentSimple ("auth",		auth);
			return base.SendCommand<ResponseUser> (command);
		}
		/// <summary>
		/// Returns ResponseLoginAuthentication, which adds Metadata and an Auth string to the user,
		/// unlike GetUser's ResponseUser.
		/// </summary>
		public ResponseLoginAuthentication GetUserFromAuth (string auth)
		{
			var command = NewCommand("GetUserFromAuth")
				.AddArgumentSimple ("auth",		auth);
			return base.SendCommand<ResponseLoginAuthentication> (command);
		}
		public ResponseLoginAuthentication GetUserFromAuthAllowInvalid (string auth)
		{
			var command = NewCommand("GetUserFromAuthAllowInvalid")
				.AddArgumentSimple ("auth",		auth);
			return base.SendCommand<ResponseLoginAuthentication> (command);
		}
		/// <summary>
		/// GetUserGuid, GetUserID, GetUserLogin and GetUserMail each pair the apptoken with one key
		/// type; GetUserID's key is an unsigned int.
		/// </summary>
		public ResponseUser GetUserGuid (string apptoken, string guid)
		{
			var command = NewCommand("GetUserGuid")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("guid",		guid);
			return base.SendCommand<ResponseUser> (command);
		}
		public ResponseUser GetUserID (string apptoken, uint id)
		{
			var command = NewCommand("GetUserID")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("id",		id);
			return base.SendCommand<ResponseUser> (command);
		}
		public ResponseUser GetUserLogin (string apptoken, string login)
		{
			var command = NewCommand("GetUserLogin")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("login",		login);
			return base.SendCommand<ResponseUser> (command);
		}
		public ResponseUser GetUserMail (string apptoken, string email)
		{
			var command = NewCommand("GetUserMail")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<ResponseUser> (command);
		}
		public ResponseRealmConfig GetUserRealmConfig (string apptoken, string email)
		{
			var command = NewCommand("GetUserRealmConfig")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<ResponseRealmConfig> (command);
		}
		/// <summary>
		/// Same arguments as Authorize without authorizeBeginHandle, and the same
		/// ResponseUserSession result.
		/// </summary>
		public ResponseUserSession GetUserSession (UserIdentity identity, List<UserAuthenticationInput> userinput, string inputSalt, AgentInformation userAgent)
		{
			var command = NewCommand("GetUserSession")
				.AddArgument ("identity",		identity)
				.AddArgument ("userinput",		userinput)
				.AddArgumentSimple ("inputSalt",		inputSalt)
				.AddArgument ("userAgent",		userAgent);
			return base.SendCommand<ResponseUserSession> (command);
		}
		/// <summary>
		/// The list is added whole with AddArgument rather than one argument per element;
		/// GetUsersIDs, GetUsersLogins and GetUsersMails follow the same pattern.
		/// </summary>
		public ResponseUsers GetUsersGuids (string apptoken, List<string> guids)
		{
			var command = NewCommand("GetUsersGuids")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgument ("guids",		guids);
			return base.SendCommand<ResponseUsers> (command);
		}
		public ResponseUsers GetUsersIDs (string apptoken, List<int> ids)
		{
			var command = NewCommand("GetUsersIDs")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgument ("ids",		ids);
			return base.SendCommand<ResponseUsers> (command);
		}
		public ResponseUsers GetUsersLogins (string apptoken, List<string> logins)
		{
			var command = NewCommand("GetUsersLogins")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgument ("logins",		logins);
			return base.SendCommand<ResponseUsers> (command);
		}
		public ResponseUsers GetUsersMails (string apptoken, List<string> emails)
		{
			var command = NewCommand("GetUsersMails")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgument ("emails",		emails);
			return base.SendCommand<ResponseUsers> (command);
		}
		public RemoteResponse InvalidateSession (string auth)
		{
			var command = NewCommand("InvalidateSession")
				.AddArgumentSimple ("auth",		auth);
			return base.SendCommand<RemoteResponse> (command);
		}
		public ResponseLoginOptions LoginOptionsGet (string email, ClientConfiguration configuration)
		{
			var command = NewCommand("LoginOptionsGet")
				.AddArgumentSimple ("email",		email)
				.AddArgument ("configuration",		configuration);
			return base.SendCommand<ResponseLoginOptions> (command);
		}
		/// <summary>
		/// Returns ResponseUser rather than the bare RemoteResponse returned by the other
		/// apptoken-plus-key writes such as SetPassword.
		/// </summary>
		public ResponseUser MarkUserAsDeleted (string apptoken, string userGuid)
		{
			var command = NewCommand("MarkUserAsDeleted")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("userGuid",		userGuid);
			return base.SendCommand<ResponseUser> (command);
		}
		/// <summary>
		/// The result is a ResponseString, whose Value field holds the returned string.
		/// </summary>
		public ResponseString ReAuthorizationUrl (string bearerAuth, string redirectUri)
		{
			var command = NewCommand("ReAuthorizationUrl")
				.AddArgumentSimple ("bearerAuth",		bearerAuth)
				.AddArgumentSimple ("redirectUri",		redirectUri);
			return base.SendCommand<ResponseString> (command);
		}
		public RemoteResponse RequestResetPassword (string email)
		{
			var command = NewCommand("RequestResetPassword")
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<RemoteResponse> (command);
		}
		public RemoteResponse ResendValidation (string referer, string email)
		{
			var command = NewCommand("ResendValidation")
				.AddArgumentSimple ("referer",		referer)
				.AddArgumentSimple ("email",		email);
			return base.SendCommand<RemoteResponse> (command);
		}
		public RemoteResponse SendCreateUserInvitation (string apptoken, string email, string source)
		{
			var command = NewCommand("SendCreateUserInvitation")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("source",		source);
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// Sends the invitation's subject and message text as plain string arguments alongside the
		/// two URLs.
		/// </summary>
		public RemoteResponse SendNewUserInvitation (string apptoken, string email, string subject, string message, string acceptcallbackurl, string redirecturl)
		{
			var command = NewCommand("SendNewUserInvitation")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("subject",		subject)
				.AddArgumentSimple ("message",		message)
				.AddArgumentSimple ("acceptcallbackurl",		acceptcallbackurl)
				.AddArgumentSimple ("redirecturl",		redirecturl);
			return base.SendCommand<RemoteResponse> (command);
		}
		public RemoteResponse SessionHasRefreshToken (string apptoken, string auth)
		{
			var command = NewCommand("SessionHasRefreshToken")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("auth",		auth);
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// Both realmid and enabled are value types, passed with AddArgumentSimple.
		/// </summary>
		public RemoteResponse SetForcedExternalLogin (string apptoken, int realmid, bool enabled)
		{
			var command = NewCommand("SetForcedExternalLogin")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("realmid",		realmid)
				.AddArgumentSimple ("enabled",		enabled);
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// Identifies the user by integer id rather than guid, and sends only a hash, with no salt
		/// argument.
		/// </summary>
		public RemoteResponse SetPassword (string apptoken, int userid, string hash)
		{
			var command = NewCommand("SetPassword")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgumentSimple ("userid",		userid)
				.AddArgumentSimple ("hash",		hash);
			return base.SendCommand<RemoteResponse> (command);
		}
		/// <summary>
		/// Takes a list of emails like GetUsersMails but uses its own command name, and returns
		/// ResponseUsers.
		/// </summary>
		public ResponseUsers TryCreateEmptyUsers (string apptoken, List<string> emails)
		{
			var command = NewCommand("TryCreateEmptyUsers")
				.AddArgumentSimple ("apptoken",		apptoken)
				.AddArgument ("emails",		emails);
			return base.SendCommand<ResponseUsers> (command);
		}
		/// <summary>
		/// Authenticates with the caller's auth string instead of an apptoken and omits login,
		/// realm and active flag compared with AdminUpdate.
		/// </summary>
		public ResponseUser Update (string auth, string email, string hash, string firstname, string lastname, string company, string phone, string language, bool newsletter)
		{
			var command = NewCommand("Update")
				.AddArgumentSimple ("auth",		auth)
				.AddArgumentSimple ("email",		email)
				.AddArgumentSimple ("hash",		hash)
				.AddArgumentSimple ("firstname",		firstname)
				.AddArgumentSimple ("lastname",		lastname)
				.AddArgumentSimple ("company",		company)
				.AddArgumentSimple ("phone",		phone)
				.AddArgumentSimple ("language",		language)
				.AddArgumentSimple ("newsletter",		newsletter);
			return base.SendCommand<ResponseUser> (command);
		}
		/// <summary>
		/// adminAccess and actorLogin are sent as two separate booleans; the result type is
		/// ResponseElevatedUser, singular, unlike GetElevatedUsers.
		/// </summary>
		public ResponseElevatedUser UpdateElevatedPermissions (string auth, string userGuid, bool adminAccess, bool actorLogin)
		{
			var command = NewCommand("UpdateElevatedPermissions")
				.AddArgumentSimple ("auth",		auth)
				.AddArgumentSimple ("userGuid",		userGuid)
				.AddArgumentSimple ("adminAccess",		adminAccess)
				.AddArgumentSimple ("actorLogin",		actorLogin);
			return base.SendCommand<ResponseElevatedUser> (command);
		}
		/// <summary>
		/// The answer is read from ResponseBoolean.Value, with Message and Result alongside it.
		/// </summary>
		public ResponseBoolean ValidateAuthForMFA (string auth)
		{
			var command = NewCommand("ValidateAuthForMFA")
				.AddArgumentSimple ("auth",		auth);
			return base.SendCommand<ResponseBoolean> (command);
		}
	}
}
