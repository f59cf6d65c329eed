/*
 * Carries one APP_FileStoreUpdatedFiles back from a remote call, alongside the execution result, a
 * content hash, a timestamp and an optional message text.
 */
using System;
using System.Runtime.Serialization;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseAPP_FileStoreUpdatedFiles
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// This is null until it is assigned, because no constructor or initializer fills it.
        /// </summary>
        public APP_FileStoreUpdatedFiles Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// An unset timestamp reads as DateTime.MinValue.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
