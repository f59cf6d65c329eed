/*
 * Holds a list of ViewUser entries with the message and result code shared by the response
 * classes.
 */
using System.Collections.Generic;
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseUsers
    {
        public List<ViewUser> Users;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }
}
