/*
 * A filter for a handover building part view that holds only the chosen view type.
 */
using System.Diagnostics.CodeAnalysis;


namespace Field.Service
{
	[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class HandoverBuildingPartViewFilter
	{
		public HandoverViewTypeEnum ViewType { get; set; }
	}
}
