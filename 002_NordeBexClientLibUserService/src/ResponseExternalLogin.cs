/*
 * Tells whether external login is allowed or forced, with its button text and redirect URL, plus
 * the message and result code.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseExternalLogin
    {
        public bool ExternalLoginAllowed;
        public bool ForceExternalLogin;
        public string LoginButtonText;
        public string redirectUrl;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }
}
