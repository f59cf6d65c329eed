using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
	/// <summary>
	///  Types of barcode enums
	/// </summary>
[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum QrCodeTypeEnum
	{
		/// <summary>
		/// Starts at 1 with implicit values: Zone 1, Room 2, Element3D 3, Asset2D 4, SoldUnit 5. 0
		/// matches no code type.
		/// </summary>
		Zone = 1,	
		Room,	
		Element3D,	
		Asset2D,	
		SoldUnit 	
	}
}
