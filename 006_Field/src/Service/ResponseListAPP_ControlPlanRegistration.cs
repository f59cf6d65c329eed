/*
 * Returns a list of APP_ControlPlanRegistration from a remote call, paired with the execution
 * result enum, a content hash string, a timestamp and a message.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Field.Service
{
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseListAPP_ControlPlanRegistration
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// This list stays null until it is assigned; a list with zero items is a separate case
        /// from null.
        /// </summary>
        public List<APP_ControlPlanRegistration> Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// This defaults to DateTime.MinValue.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
