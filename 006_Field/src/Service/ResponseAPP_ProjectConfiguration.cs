/*
 * Holds one APP_ProjectConfiguration fetched from a remote call, with the execution result, a
 * content hash, a timestamp and an accompanying message string.
 */
using System;
using System.Runtime.Serialization;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseAPP_ProjectConfiguration
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// This reference-type payload is null until it is assigned.
        /// </summary>
        public APP_ProjectConfiguration Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// Unassigned, this holds DateTime.MinValue.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
