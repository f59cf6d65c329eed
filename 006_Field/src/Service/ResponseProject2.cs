using System;
using System.Runtime.Serialization;

namespace Field.Service
{
    /// <summary>
    /// Envelope carrying a project together with the language data the app needs for it.
    /// </summary>
    [System.Reflection.Obfuscation(Feature =
        "renaming", Exclude = true, ApplyToMembers = true)]
    public class ResponseProject2
    {
        [DataMember(IsRequired = false)]
        public RemoteResponseExecutionResultEnum Result { get; set; }

        public ProjectItem Project { get; set; }

        /// <summary>
        /// The project's language file, saved under the preferred language of Project.LanguageID.
        /// </summary>
        public string LanguageFile { get; set; }

        public string UserLanguageID { get; set; }

        public bool UseProjectLanguage { get; set; }

        [DataMember(IsRequired = false)]
        public string ContentHash { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime TimeStamp { get; set; }

        [DataMember(IsRequired = false)]
        public string Message { get; set; }
    }
}
