/*
 * Bundles one project's settings: the project item, language choices and language file, zone
 * layers, the property whitelist, the user profile and the address book.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ProjectConfiguration
    {

        public ProjectItem Project { get; set; }

        /// <summary>
        /// UseProjectLanguage is a plain flag stored beside both UserLanguageID and LanguageID, and
        /// no choice between them is made here.
        /// </summary>
        public bool UseProjectLanguage { get; set; }

        public string UserLanguageID { get; set; }

        public string LanguageID { get; set; }

        public string LanguageFile { get; set; }

        public List<APP_ZoneLayer> ZoneLayers { get; set; }

        public APP_PropertyWhitelist WhitelistedProperties { get; set; }

        public Field.Service.UserProfileData UserProfileData { get; set; }

        public APP_AddressBook AddressBook2 { get; set; }

        [DataMember(IsRequired = false)]
        public string SoldUnitZoneName { get; set; }
    }
}
