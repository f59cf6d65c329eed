/*
 * Carries a list of APP_AddressBookUser from a remote request, bundled with the execution result,
 * a content hash, a timestamp and a free-text message.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseListAPP_AddressBookUser
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// There is no initializer, so this is null rather than an empty list until something
        /// assigns it, and enumerating it while null throws.
        /// </summary>
        public List<APP_AddressBookUser> Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// This reads DateTime.MinValue when unset.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
