/*
 * Selects what a handover field export covers: a selection type, an optional type ID and a list of
 * control plan IDs.
 */
using System;
using System.Collections.Generic;

namespace Field.Service
{
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class HandoverFieldExport
	{
		public HandoverFieldExportSelectionTypeEnum Type { get; set; }
		
		public int? TypeID { get; set; } // BuildingBaseID or ContractID

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public List<int> controlPlanIDs { get; set; }
	}
}
