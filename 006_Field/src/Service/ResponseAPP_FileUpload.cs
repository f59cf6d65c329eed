/*
 * Returns one APP_FileUpload from a remote operation, bundled with the execution result enum, a
 * content hash string, a timestamp and a message.
 */
using System;
using System.Runtime.Serialization;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseAPP_FileUpload
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// This is null by default, so an unassigned upload and a missing one look the same.
        /// </summary>
        public APP_FileUpload Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// This defaults to DateTime.MinValue when unset.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
