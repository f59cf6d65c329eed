/*
 * Bundles a single APP_TaskFolderResult from a remote request with the execution result enum, a
 * content hash, a timestamp and a message.
 */
using System;
using System.Runtime.Serialization;

namespace Field.Service
{
	[System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
	public class ResponseAPP_TaskFolderResult
	{
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        /// <summary>
        /// This is null by default until the producer assigns it.
        /// </summary>
        public APP_TaskFolderResult Value { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        /// <summary>
        /// An unset value is DateTime.MinValue.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
	}
}
