/*
 * Holds one ViewElevatedUser with a message and result code; User stays null unless assigned.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseElevatedUser
    {
        public ViewElevatedUser User;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }
}
