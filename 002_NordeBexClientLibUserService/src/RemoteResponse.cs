/*
 * Pairs a message with a result code; Result defaults to zero, which is Success, when never set.
 */
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class RemoteResponse
    {
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }
}
