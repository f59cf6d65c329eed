/*
 * Describes a quick field entry: an ID, a Subject and a work type, optionally tied to a contract,
 * discipline, work type ID and site user, and flagged when project specific.
 */
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewQuickField
    {
        public int? ContractID {get; set;}

        public int? DisciplineID {get; set;}

        public int ID {get; set;}

        public int? WorkTypeID {get; set;}

        public int? SiteUserID {get; set;}

        public bool IsProjectSpecific {get; set;}

        public string WorkType {get; set;}

        public string Subject { get; set; }
    }
}
