/*
 * Filters a handover company view by a list of contract IDs, a flag for including items with no
 * contract, and which companies are shown.
 */
using System.Collections.Generic;

namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class HandoverCompanyViewFilter
    {
        public List<int> ContractIDs { get; set; }

        public bool IncludeNoContract { get; set; }

        public WEB_HandoverCompaniesDialogCompaniesShownEnum companiesShown { get; set; }
    }
}
