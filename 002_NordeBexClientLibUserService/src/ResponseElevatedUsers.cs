/*
 * Holds a list of elevated user views plus message and result; each ViewElevatedUser carries
 * account identifiers, contact details, timestamps, status flags and access flags for one user.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace NordeBex.ClientLib.UserService
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseElevatedUsers
    {
        public List<ViewElevatedUser> Users;
        public string Message;
        public RemoteResponseExecutionResultEnum Result;
    }

    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewElevatedUser
    {
        public bool AdminAccess;
        public bool ActorLogin;
        public int ID;
        public int RealmID;
        public string Guid;
        public string EMail;
        public string Login;
        /// <summary>
        /// Both timestamps hold DateTime.MinValue on an instance where they were never set.
        /// </summary>
        public DateTime Created;
        public DateTime Changed;
        public string FirstName;
        public string LastName;
        public string Phone;
        public string Company;
        public string Language;
        public bool Newsletter;
        public string SSORights;
        public bool IsValidated;
        public bool IsActive;
        public bool IsDeleted;
        /// <summary>
        /// The only field given a DataMember attribute, with IsRequired set to false; a new
        /// instance starts it at false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool EnableEotp;
    }
}
