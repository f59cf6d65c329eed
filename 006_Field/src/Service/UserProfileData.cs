using System.Collections.Generic;
using System.Reflection;
using Field.Utilities;

namespace Field.Service
{
    /// <summary>
    /// The user's profile as the server keeps it; EditUserProfilePage edits it and sends it back.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class UserProfileData
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Company { get; set; }

        public string Phone { get; set; }

        public bool PhoneRequired { get; set; }

        /// <summary>
        /// The language the user chose; LanguagePerProject set means the project's language is
        /// used instead.
        /// </summary>
        public string Language { get; set; }

        public bool LanguagePerProject { get; set; }

        public string ProjectLanguage { get; set; }

        public List<Translation> Languages { get; set; }

        public bool NewTaskEmail { get; set; }

        public bool DailyTaskSummaryEmail { get; set; }

        public AutoMailMaximumTimeSpanEnum BoxFileChangesSummaryEmail { get; set; }

        public bool MarketingConsent { get; set; }

        public string MarketingConsentBody { get; set; }

        public List<CalbedexFieldModuleEnum> AvailableModules { get; set; }
    }
}
