/*
 * Wraps a reply that returns several APP_DraftData records in Value, with the outcome, hash, time
 * and message fields used by every envelope in this namespace.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Field.Service
{
    /// <summary>
    /// Envelope carrying a list of APP_DraftData; ResponseData carries a single one.
    /// </summary>
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseListData
    {
        /// <summary>
        /// An absent Result reads as the enum's zero value, not as a missing marker.
        /// </summary>
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        public List<APP_DraftData> Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
