/*
 * Filters a handover product view by project, an optional view ID, a list of contract IDs, a flag
 * for items with no contract, and which products are shown.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
	[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class HandoverProductViewFilter
	{
		public int? ViewID { get; set; }

		public int ProjectID { get; set; }

		public List<int> ContractIDs { get; set; }

		public bool IncludeNoContract { get; set; }

		public HandoverProductPageContextShownProductsEnum ShownProducts { get; set; }
    }
}
