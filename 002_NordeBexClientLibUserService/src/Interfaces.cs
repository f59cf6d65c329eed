/*
 * Data classes that the client methods use as result types or send as arguments, made only of
 * public fields with no constructors or logic. Every Response class here pairs its payload with a
 * Message string and a Result enum value, so callers read both. Session data nests:
 * ResponseUserSession holds a UserSession, whose claims hold a ViewUser and a Metadata that can
 * hold a second ViewUser. UserIdentity, UserAuthenticationInput and AgentInformation flow the
 * other way, as arguments to Authorize, AuthorizeBegin and GetUserSession.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;
using RalsaRo.RPC;
using RalsaRo.RPC.Definition;
// ReSharper disable InconsistentNaming




namespace NordeBex.ClientLib.UserService
{
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseUser
	{
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
		/// <summary>
		/// Returned by single-user calls such as GetUser, Create, Update and MarkUserAsDeleted.
		/// </summary>
		public ViewUser User;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ViewUser
	{
		public int ID;
		public int RealmID;
		public string Guid;
		public string EMail;
		public string Login;
		public DateTime Created;
		public DateTime Changed;
		public string FirstName;
		public string LastName;
		public string Phone;
		public string Company;
		public string Language;
		public bool Newsletter;
		public string SSORights;
		public bool IsValidated;
		public bool IsActive;
		public bool IsDeleted;
		/// <summary>
		/// Marked with DataMember IsRequired false, unlike every other field of ViewUser, which
		/// carries no attribute.
		/// </summary>
		[DataMember(IsRequired = false)]
		public bool EnableEotp;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseSalt
	{
		public int ProtocolVersion;
		public int HashCount;
		public string Salt;
		public bool NotValidated;
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseBoolean
	{
		public bool Value;
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseAuthorizeBegin
	{
		/// <summary>
		/// Handle is a string, the same type as the authorizeBeginHandle argument taken by
		/// Authorize.
		/// </summary>
		public AuthorizeBegin Value;
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class AuthorizeBegin
	{
		public string Handle;
		public EmailOnetimePasscodeBegin EotpBegin;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class EmailOnetimePasscodeBegin
	{
		public string CodeIdentifier;
		public string CodeId;
		public string Recipient;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class UserIdentity
	{
		public UserIdentityTypeEnum ValueType;
		public string Value;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseString
	{
		public string Value;
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseUserSession
	{
		public UserSession Value;
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class UserSession
	{
		public UserSessionClaims Claims;
		public string Resource;
		public string AccessToken;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class UserSessionClaims
	{
		public List<AuthenticationMethodReferenceEnum> AuthenticationMethods;
		public ViewUser User;
		public Metadata Meta;
		/// <summary>
		/// Nullable, so either bound can be absent in a response.
		/// </summary>
		public DateTime? ValidFrom;
		public DateTime? ValidTo;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class Metadata
	{
		public ViewUser SuperAdminUser;
		/// <summary>
		/// Marked IsRequired false like ViewUser.EnableEotp, while SuperAdminUser carries no
		/// attribute.
		/// </summary>
		[DataMember(IsRequired = false)]
		public List<PermissionEnum> GrantedPermissions;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class UserAuthenticationInput
	{
		public UserAuthenticationInputTypeEnum CodeType;
		public string Code;
	}

	/// <summary>
	/// Declares no fields; it is passed as userAgent to Authorize and GetUserSession.
	/// </summary>
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class AgentInformation
	{
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseSessionClaims
	{
		public UserSessionClaims Value;
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseLoginAuthentication
	{
		public ViewUser User;
		public Metadata MetaData;
		/// <summary>
		/// Auth is a string, the same type that methods such as GetUser and InvalidateSession take
		/// as their auth argument.
		/// </summary>
		public string Auth;
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
	}

	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseAuth
	{
		public string Auth;
		public string Message;
		public RemoteResponseExecutionResultEnum Result;
	}

	// Service: UserService
}
