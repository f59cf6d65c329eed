/*
 * Holds authentication policies along with the usual message and result code; each
 * AuthenticationPolicy ties a domain name to a realm ID and says whether external login is forced
 * there.
 */
using System.Collections.Generic;
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseAuthenticationPolicies
    {
        public List<AuthenticationPolicy> Policies;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }

    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class AuthenticationPolicy
    {
        public string DomainName;
        public bool ForceExternalLogin;
        public int RealmID;
    }
}
