/*
 * A compact project entry: its ID and name, the site user and site rights IDs, a language ID, and
 * flags for favorite, invitation, blocked, free BIM module, infrastructure and owner portal user.
 * It holds no logic, so unset values stay zero, null or false.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ProjectCompactItem3
    {
        public int ID { get; set; }

        public int SiteUserID { get; set; }

        public int SiteRightsID { get; set; }

        public string Name { get; set; }

        public string LanguageID { get; set; }

        public bool IsFavorited { get; set; }

        public bool IsInvitation { get; set; }

        public bool Blocked { get; set; }

        public bool HasModuleFreeBim { get; set; }

        public bool IsInfrastructure { get; set; }

        public bool IsOwnerPortalUser { get; set; }
    } // end class ProjectCompactItem3
}
