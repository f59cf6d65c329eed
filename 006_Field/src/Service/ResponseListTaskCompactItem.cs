/*
 * Bundles a list of TaskCompactItem with the outcome code, content hash, time stamp and message
 * returned by a remote call.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Field.Service
{
    /// <summary>
    /// Envelope carrying a list of TaskCompactItem.
    /// </summary>
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseListTaskCompactItem
    {
        /// <summary>
        /// Result is an enum value, so when it is omitted it holds the zero value, never null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        public List<TaskCompactItem> Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
