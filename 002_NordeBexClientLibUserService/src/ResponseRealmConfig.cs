/*
 * Holds a realm's single sign-on configuration under SSOConfiguration, next to message and result;
 * the config groups realm ID and description, validator settings, external login texts and links,
 * domain lists and flags.
 */
using System.Reflection;
using System.Collections.Generic;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseRealmConfig
    {
        public ResponseRealmConfigRealmConfig SSOConfiguration;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }

    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseRealmConfigRealmConfig
    {
        public int RealmID;
        public string RealmDesription;
        /// <summary>
        /// Typed as a plain int rather than an enum, so the types here fix no set of meanings for
        /// its values.
        /// </summary>
        public int ValidatorType;
        public string ValidationCertURL;
        public bool LockedUser;
        public bool UpdateUserFromToken;
        public string ExternalLoginUrl;
        public string ExternalLoginButtonText;
        public string ExternalLoginGreeting;
        public string ExternalLoginHelperText;
        public string ExternalLoginHelperLink;
        /// <summary>
        /// Both domain lists stay null unless assigned.
        /// </summary>
        public List<string> ValidatedDomains;
        public List<string> LockedDomains;
        public bool ForceExternalLogin;
    }
}
