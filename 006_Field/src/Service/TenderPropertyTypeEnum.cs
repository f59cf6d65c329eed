using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
	/// <summary> Sorting property that defined if an tender property only should be visible on the Administrator page, only
	/// visible on the Bidder page, both or uneditable.
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum TenderPropertyTypeEnum
	{
		/// <summary>
		/// Undefined is 0 and the default, while the comment on Uneditable calls it the default
		/// status. An unset field is therefore Undefined, not Uneditable.
		/// </summary>
		Undefined =0,				// Default undefined	Not defined
		Disabled = 1,				// Disabled 			Don't show this meta data
		Administrator = 2,			// Administrator	    Only show for Admin						
		Bidder = 3,					// Bidder				Only show for bidder
		Both = 4,					// Both					Show for both
		Uneditable = 5				// Uneditable			Property is handled by server. Default Status
	}
}
