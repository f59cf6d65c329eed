/*
 * Pairs a single APP_FreeBimPromotion payload from a remote call with the execution result, a
 * content hash, a timestamp and a message string.
 */
using System;
using System.Runtime.Serialization;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseAPP_FreeBimPromotion
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// No initializer is present, so this starts as null.
        /// </summary>
        public APP_FreeBimPromotion Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// This is DateTime.MinValue until a value is written.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
