/*
 * Carries a list of APP_FileStoreFile back from a remote call, alongside the execution result, a
 * content hash, a timestamp and an accompanying message.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseListAPP_FileStoreFile
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// Without an initializer, this is null until it is set, so code that enumerates it must
        /// check for null first.
        /// </summary>
        public List<APP_FileStoreFile> Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// Unassigned, this reads DateTime.MinValue.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
