/*
 * Holds an invite URL alongside the message and result code common to the response classes.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseInvite
    {
        public string InviteURL;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }
}
