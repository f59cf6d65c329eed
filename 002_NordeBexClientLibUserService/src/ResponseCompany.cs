/*
 * Holds a list of company names together with the message and result code that the response
 * classes share.
 */
using System.Collections.Generic;
using System.Reflection;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseCompany
    {
        public List<string> CompanyNames;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }
}
