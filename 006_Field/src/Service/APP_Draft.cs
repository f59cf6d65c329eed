/*
 * Property bag for a saved draft. It holds IDs, title and detail text, the modification time and a
 * location, plus optional links to a workflow, a work package and a responsible site user or
 * company.
 */
using System;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_Draft
    {
        public int DraftID { get; set; }
        public int TaskID { get; set; }

        /// <summary>
        /// used to link apart from DraftID
        /// </summary>
        public string DraftGuid { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
        public DateTime Modified { get; set; }
        public LocationCompactItem Location { get; set; }
        public bool IsPersonal { get; set; }
        public int TypeID { get; set; }
        /// <summary>
        /// These four links are nullable, so null means no link, while TypeID and TaskID fall back
        /// to 0 when unset.
        /// </summary>
        public int? WorkflowID { get; set; }
        public int? WorkPackageID { get; set; }
        public int? ResponsibleSiteUserID { get; set; }
        public int? ResponsibleCompanyID { get; set; }
    }
}
