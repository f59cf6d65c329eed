/*
 * Wraps the reply for a request that returns APP_ViewActivityComments as a list, beside the
 * outcome, hash, time and message fields shared with the other reply envelopes.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Field.Service
{
    /// <summary>
    /// Envelope carrying a list of APP_ViewActivityComments.
    /// </summary>
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseListAPP_ViewActivityComments
    {
        /// <summary>
        /// Being an enum, Result falls back to its zero value when the optional field is absent.
        /// </summary>
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        public List<APP_ViewActivityComments> Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
