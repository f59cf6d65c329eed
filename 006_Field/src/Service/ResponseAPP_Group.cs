/*
 * Bundles one APP_Group returned remotely with the call's execution result, a content hash, a
 * timestamp and a free-text message.
 */
using System;
using System.Runtime.Serialization;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseAPP_Group
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// This holds null until it is assigned, since it is a reference type with no initializer.
        /// </summary>
        public APP_Group Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// The default when unset is DateTime.MinValue.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
