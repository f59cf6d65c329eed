/*
 * Wraps LoginOptions, the offered login modes plus external login button text, with message and
 * result; ClientConfiguration is a separate holder listing supported modes with the same
 * LoginOptionsLoginModeEnum values.
 */
using System.Collections.Generic;
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseLoginOptions
    {
        public LoginOptions Value;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }

    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class LoginOptions
    {
        public List<LoginOptionsLoginModeEnum> Modes;
        public string ExternalLoginButtonText;
    }

    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ClientConfiguration
    {
        public List<LoginOptionsLoginModeEnum> SupportedLoginModes;
    }
}
