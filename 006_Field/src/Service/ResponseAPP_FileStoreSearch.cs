/*
 * Wraps a remote call's single APP_FileStoreSearch result together with its execution status, a
 * content hash string, a timestamp and a message.
 */
using System;
using System.Runtime.Serialization;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseAPP_FileStoreSearch
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// This is a reference type, so it stays null until it is assigned, whatever Result
        /// reports.
        /// </summary>
        public APP_FileStoreSearch Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// This stays DateTime.MinValue if it is never set.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
