using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{

	
	/// <summary>
	/// Each explicit number names the text printed on a QR label. Keep the numbers, because saved
	/// label settings hold them.
	/// </summary>
	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public enum QrPrintLabelTextTypeEnum
	{
		Building = 0,				// 0 = Building name
		Level = 1,				// 1 = Level name 					
		ZoneName = 2,				// 2 = Zone Name
		RoomNumber = 3,				// 3 = Room Number
		RoomName = 4,				// 4 = Room Name
		/// <summary>
		/// The examples in these comments are sample contents, not fixed values.
		/// </summary>
		ObjectGroup3d = 5,	    	// 5 = Object Group 3D (Example: Pipes or Doors)	
		Object3dName = 6,		   	// 6 = Object 3D Name				
		Property = 7			   	// 7 = Property Value (Example: Project Number)		
    }

}
