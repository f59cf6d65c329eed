/*
 * Holds one user's site ID, contact details and two flags. IsConfirmed and IsResponsible are set
 * independently, and both default to false.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ResponsibleDetailsUser
    {
        public int SiteUserID { get; set; }

        public string Name { get; set; }

        public string Company { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public bool IsConfirmed { get; set; }

        public bool IsResponsible { get; set; }
    }
}
