/*
 * Wraps an ExternalLoginRedirect, which pairs the URL for the external login redirect with a
 * temporary session token, together with the message and result code.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseExternalLoginRedirect
    {
        public ExternalLoginRedirect Value;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }

    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ExternalLoginRedirect
    {
        public string ExternalLoginRedirectUrl;
        public string TemporarySessionToken;
    }
}
